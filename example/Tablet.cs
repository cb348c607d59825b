/*
 * Builds the tablet and the player's tool rig, and returns the three components a round needs.
 * Build keeps the hands and the tablet screen inactive while their components' references are set
 * by name, then switches them on. Under Unity's lifecycle this means those components wake with
 * their fields already filled. Objects built first are passed into later ones. The
 * unlocked-achievements page goes into the wrap-up screen, and the pages and the wrap-up screen go
 * into the UITabletManager, which is added last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Scene;
using State = UITabletManager.State;

/// <summary>
/// The player's hands and the tablet, as far as a round needs them: the tool manager that hands the
/// tablet over at the round's end, the recipe book shown during the round, and the wrap-up with the
/// page of new achievements.
/// </summary>
public class Tablet
{
    public ToolManager Tools;
    public UITabletManager Manager;
    public UIWrapupScreen Wrapup;

    /// <summary>
    /// Makes a page object with the page-transition clip and sets whether it starts shown. It
    /// returns the page's Animation component, which is the type the manager's page fields are
    /// given.
    /// </summary>
    static Animation Page(string name, GameObject parent, bool active = false)
    {
        GameObject page = Obj(name, parent);
        Anim(page, "UITablet_PageTransition");
        page.SetActive(active);
        return page.GetComponent<Animation>();
    }

    /// <summary>
    /// Builds a pressable control: an Image, a 0.05 trigger box for the ray to hit, and the
    /// component T with the given name-value field pairs.
    /// </summary>
    static T Button<T>(string name, GameObject parent, params object[] fields) where T : Component
    {
        GameObject go = Obj(name, parent);
        Add<Image>(go);
        Box(go, 0.05f, true);
        return Add<T>(go, fields);
    }

    public static Tablet Build(GameObject root)
    {
        Tablet tablet = new Tablet();
        GameObject ui = Obj("UI");
        // The UI sounds sit on a root object of their own, not under the truck.
        for (int i = 0; i < 4; i++) Audio(Obj("HoverSFX" + i, ui));
        Audio(Obj("ClickSFX", ui));

        GameObject hands = Obj("Hands", root);
        hands.SetActive(false);
        tablet.Tools = Add<ToolManager>(hands);
        // Each field gets an inactive child named without the underscore, so "_PanArmModel" is
        // wired to a child called PanArmModel.
        foreach (string part in new[] { "_NonSelectorParent", "_PanArmModel", "_KnifeArmModel", "_Spoon", "_AlPastorKnifeArmModel",
                                        "_MoleArmModel", "_UITabletArm", "_UITabletHand" })
            Set(tablet.Tools, part, Off(part.TrimStart('_'), hands));
        GameObject selector = Obj("Selector", hands);
        Add<GvrArmModel>(selector);
        GameObject tabletModel = Obj("TabletModel", hands);
        Anim(tabletModel, "UITablet_PickUp", "UITablet_SessionPickUp");
        Set(tablet.Tools, "_Selector", selector, "_PointerVisual", Obj("PointerVisual", hands), "_UITablet", tabletModel,
            "_Knives", new List<GameObject> { Off("Knife00", hands), Off("Knife01", hands) });
        // Switched on only after every ToolManager field above is set.
        hands.SetActive(true);

        GameObject holder = Obj("TabletHolder", root);
        GameObject screen = Obj("UITablet", holder);
        screen.SetActive(false);
        // Only Home starts visible; Recipes and UnlockedAchievements start hidden.
        Animation home = Page("Home", screen, true), recipes = Page("Recipes", screen), unlocked = Page("UnlockedAchievements", screen);

        GameObject recipeIcon = Prefab("RecipeIcon");
        Add<Image>(recipeIcon);
        Box(recipeIcon, 0.05f, true);
        GameObject banner = Off("New", recipeIcon);
        Add<Text>(Obj("NewText", banner));
        // The recipe icon is a prefab the manager gets as its listing template, with its label,
        // the hidden New banner and two frame sprites wired in.
        Add<UITabletItemListingButton>(recipeIcon, "_IconLabel", Add<Text>(Obj("Label", recipeIcon)), "_NewLabel", banner,
            "_IconImage", recipeIcon.GetComponent<Image>(), "_Frames", new[] { new Sprite(), new Sprite() }, "_IsRecipe", true);

        // The Continue button leads back to the Home state and starts hidden.
        UITabletModeButton next = Button<UITabletModeButton>("Continue", unlocked.gameObject, "_ButtonFunction", State.Home);
        next.gameObject.SetActive(false);
        UITabletUnlockedAchievements achievements = Add<UITabletUnlockedAchievements>(unlocked.gameObject,
            "_NumNewAchievements", Add<Text>(Obj("NumNew", unlocked.gameObject)), "_ContinueButton", next.gameObject, "_SetNextPage", next,
            "_ExclamationPoint", Obj("Exclamation", unlocked.gameObject), "_ParticleEffect", Off("Particles", unlocked.gameObject));

        GameObject wrapup = Obj("Wrapup", screen);
        Anim(wrapup, "UITablet_PageTransition");
        wrapup.SetActive(false);
        // Local helper: each call adds a named Text child under the wrap-up page.
        Text Line(string name) => Add<Text>(Obj(name, wrapup));
        tablet.Wrapup = Add<UIWrapupScreen>(wrapup, "_PesosEarned", Line("Pesos"), "_Tips", Line("Tips"),
            "_SessionAchievementBonus", Line("Bonus"), "_TotalEarnings", Line("Total"), "_CustomersServed", Line("Customers"),
            "_HappyCustomersServed", Line("Happy"), "_UnhappyCustomersServed", Line("Unhappy"), "_NormalCustomersServed", Line("Normal"),
            "_UIContinueButton", Button<UITabletModeButton>("WrapupContinue", wrapup, "_ButtonFunction", State.Home).gameObject,
            "_UIAchievementButton", Button<UITabletModeButton>("WrapupAchievements", wrapup, "_ButtonFunction", State.UnlockedAchievements).gameObject,
            "_UnlockedAchievementPage", achievements);

        tablet.Manager = Add<UITabletManager>(screen, "_TabletAnimation", Anim(Obj("TabletPosition", holder), "UITablet_SessionPos"),
            "_HomePage", home, "_RecipesPage", recipes, "_UnlockedAchievementsPage", unlocked, "_WrapupScreen", tablet.Wrapup,
            "_RecipesListingGroup", Obj("RecipeGroup", recipes.gameObject).transform, "_RecipeListingIcon", recipeIcon,
            "_RecipeBackButton", Obj("RecipeBack", recipes.gameObject), "_NoRecipeLabel", Off("NoRecipes", recipes.gameObject),
            "_RecipeListingSubs", new ShowSpanishSub[0]);
        screen.SetActive(true);
        return tablet;
    }
}
