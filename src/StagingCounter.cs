/*
 * Links the counter's plate, drink area and pulley to the game's order events. A new order spawns
 * a plate if the spawn point is empty and has the plate lay out staging tacos for that order.
 * Selecting the pulley during play, while the result display is not up, builds an Order from the
 * plate's tacos and the staged drink's item ID and raises HandleOrderComplete.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class StagingCounter : MonoBehaviour
{
	[SerializeField]
	private OrderUpPulley _OrderUpPulley;
	[SerializeField]
	private OrderDisplay _OrderDisplay;
	[SerializeField]
	private StagingTaco _StagingTaco;
	[SerializeField]
	private StagingDrinkArea _StagingDrinkArea;
	[SerializeField]
	private EquipmentSpawnPoint _PlateSpawnPoint;

	private void Start()
	{
		_OrderUpPulley.OnSelected += OnPulleySelected;
		GameInstance.Instance.HandleNewOrder += HandleNewOrder;
	}

	private void Update()
	{

	}

    private void HandleNewOrder(Order inOrder)
    {
		if (_PlateSpawnPoint.SpawnedEquipment == null)
        {
			_PlateSpawnPoint.SpawnItem();
        }

		//Spawn Tacos
		Plate plate = _PlateSpawnPoint.SpawnedEquipment.GetComponent<Plate>();
		plate.SpawnTacosForOrder(_StagingTaco, inOrder);
    }

    private void OnPulleySelected()
	{
		if (GameInstance.Instance.GameSessionInPlay && !_OrderDisplay.IsShowingResult)
		{
			Order order = new Order();
		
			// The plate is the one spawned by HandleNewOrder, so this expects an order to have
			// arrived first.
			Plate plate = _PlateSpawnPoint.SpawnedEquipment.GetComponent<Plate>();

			//Compile Taco data
			foreach (StagingTaco tacoStaging in plate.CurrentTacos)
            {
				order.Tacos.Add(tacoStaging.CurrentTaco);
			}

			//Compile Drink data
			order.Drink = _StagingDrinkArea.CurrentDrink.ItemID;

			GameInstance.Instance.HandleOrderComplete.Invoke(order);
		}
	}

}
