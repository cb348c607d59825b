using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DaydreamElements.ObjectManipulation;

/// <summary>
/// What the player's hand and the engine's clock do: point and click, pick up, carry and let go,
/// and step frames.
/// </summary>
public static class Hand
{
    const float Frame = 1f / 30f;

    public static void Stage(Plate plate, string filling, List<string> toppings, string salsa, int index = 0)
    {
        Transform taco = plate.CurrentTacos[index].transform;
        // Each ingredient waits on the shelf above the taco.
        Vector3 shelf = taco.position + new Vector3(0, 0.5f, 0);
        Drop(Truck.Ingredient(ItemType.Filling, filling, shelf), taco);
        foreach (string topping in toppings)
            Drop(Truck.Ingredient(ItemType.Topping, topping, shelf), taco);
        if (!string.IsNullOrEmpty(salsa))
        {
            // The bottle tilted over the taco until the salsa is full.
            GameObject stream = Truck.SalsaStream(salsa, taco.position + new Vector3(0, 0.1f, 0));
            RunUntil(() => false, 1.7f);
            UnityEngine.Object.Destroy(stream);
            Step(2);
        }
    }

    /// <summary>
    /// Carries the item as the player does: aims the controller at it, clicks, turns the ray down
    /// onto the taco a little each frame, lets go, and points the controller up at the sky again.
    /// </summary>
    public static void Drop(MoveablePhysicsObject item, Transform onto)
    {
        Step(2);
        Vector3 from = item.transform.position, to = onto.position + new Vector3(0, 0.05f, 0);
        Aim(from);
        Step(1);
        GvrControllerInput.SetClickButton(true);
        Step(1);
        for (int i = 1; i <= 10; i++)
        {
            Aim(Vector3.Lerp(from, to, i / 10f));
            Step(1);
        }
        GvrControllerInput.SetClickButton(false);
        Step(1);
        GvrControllerInput.SetOrientation(Quaternion.LookRotation(new Vector3(0, 1, 1)));
        Step(3);
    }

    /// <summary>Turns the controller so the player's ray points at the spot.</summary>
    public static void Aim(Vector3 at) =>
        GvrControllerInput.SetOrientation(Quaternion.LookRotation(at - GameInstance.Instance.CurrentPlayer.RayGiver.GetRay().origin));

    /// <summary>Points at the object and clicks it, as the controller's ray and button would.</summary>
    public static void Press(GameObject target)
    {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
        EngineHost.PressMouseButton(0);
        Step(1);
        EngineHost.ReleaseMouseButton(0);
        ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
        Step(1);
        ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerExitHandler);
    }

    public static void Step(int frames)
    {
        for (int i = 0; i < frames; i++) EngineHost.Step(Frame);
    }

    public static void RunUntil(Func<bool> done, float seconds)
    {
        float end = Time.time + seconds;
        while (!done() && Time.time < end) EngineHost.Step(Frame);
    }
}
