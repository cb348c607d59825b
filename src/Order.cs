/*
 * Represents a customer's order of tacos and an optional drink. GenerateOrder fills the order
 * randomly from unlocked recipes and items, scaled by the ordering character's modifiers and by
 * the number of rounds played. It may alter a taco with a "con" (add) or "sin" (remove) change and
 * stores the Spanish text of that change on the taco. IsEqual checks a served order against this
 * expected one. GetOrderValue prices the tacos and drink from owned upgrade tiers and records
 * served statistics.
 */
using System.Collections.Generic;
using UnityEngine;

public class Order
{
    public List<Taco> Tacos = new List<Taco>();
    /// <summary>
    /// Null when no drink was ordered.
    /// </summary>
    public string Drink;

    /// <summary>
    /// Compares this expected order with a served one; the served order must have as many tacos
    /// as this one expects.
    /// </summary>
    public bool IsEqual(Order inOrder)
    {
        // Tacos are matched by position, so the served tacos must be in the expected order.
        if (inOrder.Tacos.Count != Tacos.Count)
        {
            return false;
        }

        for (int i = 0; i < inOrder.Tacos.Count; i++)
        {
            Taco expectedTaco = Tacos[i];
            Taco servedTaco = inOrder.Tacos[i];

            if (string.IsNullOrEmpty(servedTaco.Filling) == true)
            {
                return false;
            }

            if (servedTaco.Filling != expectedTaco.Filling)
            {
                return false;
            }

            // A salsa mismatch passes only when both sides are null or empty, so null compared
            // with an empty string counts as equal.
            if (servedTaco.Salsa != expectedTaco.Salsa)
            {
                if(string.IsNullOrEmpty(expectedTaco.Salsa) == false || string.IsNullOrEmpty(servedTaco.Salsa) == false)
                {
                    return false;
                }
            }
            // Every expected topping must be on the served taco; extra served toppings do not fail
            // the match.
            foreach (string topping in expectedTaco.Toppings)
            {
                if (servedTaco.Toppings.Contains(topping) == false)
                {
                    return false;
                }
            }
        }

        // When no drink is expected, serving any drink fails the order.
        if (Drink == null && string.IsNullOrEmpty(inOrder.Drink) == false)
        {
            return false;
        }

        if (Drink != null && inOrder.Drink != Drink)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Base probabilities. Each is multiplied by a per-character modifier before it is rolled
    /// against Random.value or Random.Range.
    /// </summary>
    public const float _ChanceOfDrink = 0.4f;
    public const float _ChanceOfCon = 0.25f;
    public const float _ChanceOfSin = 0.10f;
    public const float _AdditionalTacoChance = 0.33f;

    public void GenerateOrder(Character inOrderingCharacter)
    {
        int numberCompleted = 0;
        // The number of rounds played so far gates drinks and the forced or random con/sin changes
        // below.
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out numberCompleted);

        float drinkChance = _ChanceOfDrink * inOrderingCharacter.DrinkChanceModifier;
        // Drinks appear only once at least three rounds are recorded, with a chance of 40 percent
        // times the character's drink modifier.
        if (numberCompleted >= 3 && Random.value < drinkChance)
        {
            List<string> drinks = ItemData.Instance.GetUnlockedItemNames(ItemType.Drink);
            if (drinks.Count > 0)
            {
                Drink = drinks[UnityEngine.Random.Range(0, drinks.Count)];
            }
        }


        int maxTacos = 1;
        // One taco is guaranteed, and each further slot up to MaxTacosPerOrder adds one on its own
        // roll. With a maximum of 3 and a modifier of 1, two rolls at 0.33 give one to three
        // tacos.
        for (int i = 1; i < GameInstance.Instance.CurrentGameSession.MaxTacosPerOrder; i++)
        {
            if (Random.value < (_AdditionalTacoChance * inOrderingCharacter.MultipleTacoModifier))
            {
                maxTacos++;
            }
        }

        for (int i = 0; i < maxTacos; i++)
        {
            string recipeID = RecipeManager.Instance.GetRandomUnlockedRecipeID();

            List<string> tacoDetails = null;
            RecipeManager.Instance.TryGetRecipeDetails(recipeID, out tacoDetails);

            Taco taco = new Taco();
            taco.TacoName = recipeID;
            // Recipe details hold the filling at index 3, the salsa at index 4 and up to two
            // toppings at indices 5 and 6.
            taco.Filling = tacoDetails[3];
            taco.Salsa = tacoDetails[4];
            if (string.IsNullOrEmpty(tacoDetails[5]) == false)
            {
                taco.Toppings.Add(tacoDetails[5]);
            }
            if (tacoDetails.Count > 6 && string.IsNullOrEmpty(tacoDetails[6]) == false)
            {
                taco.Toppings.Add(tacoDetails[6]);

            }
            // Counts of 1 and 2 always apply a fixed change, onion and then verde salsa, instead
            // of a random one.
            if (numberCompleted == 1)
            {
                taco.Toppings.Add("Onion");
                taco.SinCon = " con " + LocalizationManager.Instance.GetSpanish("Onion");
            }
            else if (numberCompleted == 2)
            {
                taco.Salsa = "Verde";
                taco.SinCon = " con " + LocalizationManager.Instance.GetSpanish("Verde");
            }
            else
            {
                // This branch is reached only with a count of 0 or of 3 and above, so this test
                // leaves out a count of 0.
                if (numberCompleted > 1)
                {
                    // A single roll picks the change: low values give "con" and high values give
                    // "sin". With modifiers of 1, a roll of 0.2 adds an item (at most 0.25), and a
                    // roll of 0.95 removes one (at least 0.9) only once 15 rounds are played;
                    // values in between change nothing.
                    float chanceOfConOrSin = Random.Range(0f, 1f);
                    if (chanceOfConOrSin <= (_ChanceOfCon * inOrderingCharacter.ConModifier))
                    {
                        // The method fills taco.SinCon through the out argument and returns the
                        // same taco.
                        taco = ConOrder(taco, out taco.SinCon);
                    }
                    else if (chanceOfConOrSin >= 1.0f - (_ChanceOfSin * inOrderingCharacter.SinModifier) && numberCompleted >= 15)
                    {
                        taco = SinOrder(taco, out taco.SinCon);
                        SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "SinOrder", 1);
                        if (GameInstance.Instance.HandleSinOrder != null)
                        {
                            GameInstance.Instance.HandleSinOrder();
                        }
                    }
                }
            }

            Tacos.Add(taco);
        }
    }

    private Taco SinOrder(Taco taco, out string conSinString)
    {
        // remove salsa is there's salsa, remove ingredients if there's ingredients
        float chanceOfSinSalsaOrTopping = Random.Range(0f, 1f);
        conSinString = null;

        // Salsa is removed when the roll is above 0.5; otherwise, or when there is no salsa, a
        // topping is removed instead.
        if (taco.Salsa.Length > 0 && chanceOfSinSalsaOrTopping > 0.5f)
        {
            conSinString = " sin " + LocalizationManager.Instance.GetSpanish(taco.Salsa);
            taco.Salsa = null;
        }
        else
        {
            if (taco.Toppings.Count > 0)
            {
                if (taco.Toppings.Count == 1)
                {
                    conSinString = " sin " + LocalizationManager.Instance.GetSpanish(taco.Toppings[0]);
                    taco.Toppings.Clear();
                }
                else
                {
                    // Random.Range with ints excludes its upper bound, so index 0 or 1 is removed.
                    int randomToppingToRemove = Random.Range(0, 2);
                    conSinString = " sin " + LocalizationManager.Instance.GetSpanish(taco.Toppings[randomToppingToRemove]);
                    taco.Toppings.RemoveAt(randomToppingToRemove);
                }
            }
        }
        return taco;
    }

    private Taco ConOrder(Taco taco, out string conSinString)
    {
        float chanceToConSalsaOrTopping = Random.Range(0f, 1f);
        string itemID = "";
        conSinString = null;
        List<string> items = new List<string>();

        // Salsa is added only to a taco that has none, on a roll above 0.5. Otherwise a topping is
        // added, if the taco has fewer than two.
        if (taco.Salsa.Length <= 0 && chanceToConSalsaOrTopping > 0.5f)
        {
            items = ItemData.Instance.GetUnlockedItemNames(ItemType.Salsa);
            itemID = items[Random.Range(0, items.Count)];
            taco.Salsa = itemID;
            conSinString = " con " + LocalizationManager.Instance.GetSpanish(taco.Salsa);
        }
        else
        {
            if (taco.Toppings.Count < 2)
            {
                items = ItemData.Instance.GetUnlockedItemNames(ItemType.Topping);
                if (taco.Toppings.Count > 0)
                {
                    // The existing topping is removed from the candidates so the added topping is
                    // a different one.
                    items.Remove(taco.Toppings[0]);
                }

                // If no candidate is left, nothing is added and conSinString stays null.
                if (items.Count >= 1)
                {
                    itemID = items[Random.Range(0, items.Count)];
                    taco.Toppings.Add(itemID);
                    conSinString = " con " + LocalizationManager.Instance.GetSpanish(taco.Toppings[taco.Toppings.Count - 1]);

                }
            }
        }
        return taco;
    }

    /// <summary>
    /// Sums sell prices at the last owned tier (availability 3), and records served stats.
    /// </summary>
    public int GetOrderValue(string currentCustomer)
    {
        int value = 0;
        int itemAvailability = 0;
        _CurrentCustomerName = currentCustomer;
        BaseItem item;

        foreach (Taco taco in Tacos)
        {
            if (string.IsNullOrEmpty(taco.Filling) == false)
            {
                // Burnt fillings earn nothing but are still counted as served below.
                if (taco.Filling != "Burnt")
                {
                    Filling fillingData = ItemData.Instance.Fillings.Find(x => x.ItemID == taco.Filling);
                    ItemData.Instance.TryGetItem(taco.Filling, out item);
                    itemAvailability = 0;
                    //Getting upgrade availability
                    foreach (BaseItem upgrade in item.Upgrades)
                    {
                        // Each owned upgrade raises the tier, and the count then picks the price:
                        // two owned upgrades use Upgrades[1].SellPrice.
                        if (PersistentData.Instance.ReturnItemAvailability(taco.Filling, upgrade.ItemID) == (int)ItemIndicator.OWNED)
                        {
                            itemAvailability++;
                        }
                    }
                    //Getting value
                    value += fillingData.Upgrades[itemAvailability - 1].SellPrice;
                }
                SessionAchievementManager.Instance.UpdateAchievementValue(taco.Filling, "Served", 1);
                // The Bull customer gets a special achievement tick for each Asada or Lengua taco.
                if (_CurrentCustomerName == "Bull")
                {
                    if (taco.Filling == "Asada" || taco.Filling == "Lengua")
                    {
                        SessionAchievementManager.Instance.UpdateAchievementValue(_CurrentCustomerName, "Special", 1);
                    }
                }
            }
            foreach (string topping in taco.Toppings)
            {
                if (topping != "Burnt")
                {
                    Topping toppingData = ItemData.Instance.Toppings.Find(x => x.ItemID == topping);
                    ItemData.Instance.TryGetItem(topping, out item);
                    itemAvailability = 0;

                    //Getting upgrade availability
                    foreach (BaseItem upgrade in item.Upgrades)
                    {
                        if (PersistentData.Instance.ReturnItemAvailability(topping, upgrade.ItemID) == (int)ItemIndicator.OWNED)
                        {
                            itemAvailability++;
                        }
                    }
                    
                    //Getting value
                    SessionAchievementManager.Instance.UpdateAchievementValue(toppingData.ItemID, "Served", 1);
                    value += toppingData.Upgrades[itemAvailability - 1].SellPrice;
                }
            }

            // A Mixed salsa earns nothing and is not recorded as served.
            if (string.IsNullOrEmpty(taco.Salsa) == false && taco.Salsa != "Mixed")
            {
                Salsa salsaData = ItemData.Instance.Salsas.Find(x => x.ItemID == taco.Salsa);
                //Getting item availability
                itemAvailability = 0;

                ItemData.Instance.TryGetItem(taco.Salsa, out item);
                foreach (BaseItem upgrade in item.Upgrades)
                {
                    if (PersistentData.Instance.ReturnItemAvailability(taco.Salsa, upgrade.ItemID) == (int)ItemIndicator.OWNED)
                    {
                        itemAvailability++;
                    }
                }
                //Getting value
                value += salsaData.Upgrades[itemAvailability - 1].SellPrice;
                SessionAchievementManager.Instance.UpdateAchievementValue(taco.Salsa, "Served", 1);
                SessionAchievementManager.Instance.UpdateAchievementValue( "Salsa", "Served", 1);
            }
            // A taco counts as loaded when it has salsa plus at least two toppings.
            if (taco.Toppings.Count > 1 && string.IsNullOrEmpty(taco.Salsa) == false)
            {
                SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "LoadedTacos", 1);
            }
            SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "NumTacos", 1);
        }
        if (string.IsNullOrEmpty(Drink) == false)
        {
            int drinkValue = 0;
            if (ItemData.Instance.TryGetItem(Drink, out item))
            {
                //Getting item availability
                for (int i = 0; i < item.Upgrades.Length; i++)
                {
                    // Unlike the taco items, the drink takes the price of the highest-index owned
                    // upgrade, and it is worth 0 when no upgrade is owned.
                    if (PersistentData.Instance.ReturnItemAvailability(Drink, item.Upgrades[i].ItemID) == (int)ItemIndicator.OWNED)
                    {
                        drinkValue = item.Upgrades[i].SellPrice;
                    }
                }

                //Getting value
                value += drinkValue;
                SessionAchievementManager.Instance.UpdateAchievementValue(Drink, "Served", 1);
                SessionAchievementManager.Instance.UpdateAchievementValue("Beverage", "Served", 1);
            }
        }
        return value;
    }
    /// <summary>
    /// Set by GetOrderValue for the customer-specific achievement check.
    /// </summary>
    private string _CurrentCustomerName;

}
