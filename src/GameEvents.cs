/*
 * Static delegate fields that any code can subscribe to or invoke, used as global game events.
 */
using System;
using Boxes;

public static class GameEvents
{
    public static Action<BoxData> OnBoxCollected; 
    public static Action OnPlayerDied; 
    public static Action OnBoxAddedToTruck;
    public static Action OnBoxLostFromTruck;
}
