using System;
using UnityEngine;
using DaydreamElements.ObjectManipulation;

/// <summary>
/// The game's centre: one plain object, made on first use, that carries the events every script
/// raises and listens to, the scene objects that register themselves, and the few pieces of state
/// that no script sets but that this object keeps from its own events.
/// Events are plain delegate fields, so a raiser null-checks and invokes them directly and a
/// listener adds and removes itself with += and -=.
/// </summary>
public class GameInstance
{
    private static GameInstance _Instance = null;

    /// <summary>
    /// Created on first access; its constructor only subscribes to its own events, so touching it
    /// from any Awake is safe.
    /// </summary>
    public static GameInstance Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new GameInstance();
            }

            return _Instance;
        }
    }

    #region Input and zones

    public Action<SwipeType> ControllerSwipeEvent;
    public Action<GameplayZone, GameplayZone> HandleGameplayZoneChanged;

    #endregion

    #region Session and environment

    public Action<GameSession> HandleGameSessionStarted;
    public Action<GameSession> HandleGameSessionEnded;
    public Action HandleGameSessionPaused;
    public Action HandleGameSessionUnPaused;
    public Action<string> HandleEnvironmentLoaded;
    public Action<string> HandleEnvironmentUnloaded;
    public Action<CustomerNavigationData> HandleCustomerNavigationData;
    public Action<string> HandleNewSessionAchievement;
    public Action HandleTipsTutorial;

    #endregion

    #region Customers and orders

    public Action<Character, CharacterWaypoint> HandleCharacterEnteredWaypoint;
    public Action<Character, CharacterWaypoint> HandleCharacterExitWaypoint;
    public Action<Character> HandleCharacterLeftLine;
    public Action<Order> HandleNewOrder;
    public Action<Order> HandleOrderComplete;
    public Action HandleOrderTrashed;
    public Action HandleSinOrder;
    public Action<bool, int, Character.OrderTimingSatisfaction> HandleOrderReaction;
    public Action<Animator> HandleIdleAnimationEntered;
    public Action<Animator> HandleOrderReactionAnimationEntered;
    public Action<Animator> HandleOrderReactionAnimationComplete;

    #endregion

    #region Items and tools

    public Action<MoveablePhysicsObject> HandlePhysicsObjectSelected;
    public Action<MoveablePhysicsObject> HandlePhysicsObjectReleased;
    public Action<ChoosableItem> HandleChoosableItemSelected;
    public Action<ChoosableItem> HandleChoosableItemReleased;
    public Action<StagingItem> HandleStagingItemSelected;
    public Action<StagingItem> HandleStagingItemReleased;
    public Action<CookableItem> HandleCookableItemSelected;
    public Action<CookableItem> HandleCookableItemReleased;
    public Action<CookableItem> HandleItemSetOnCooktop;
    public Action<CookableItem> HandleReadyToFlip;
    public Action<CookableItem> HandleCookingComplete;
    public Action<ChoppableItem> HandleChoppingComplete;
    public Action HandleObjectBurnt;
    public Action<ItemInfo> HandleItemStaged;
    public Action<ToolManager.ToolType> HandleToolPickedUp;
    public Action<ToolManager.ToolType> HandleToolSetDown;

    /// <summary>
    /// Category (the parent item ID) first, then the ID that was bought.
    /// </summary>
    public Action<string, string> HandleItemPurchaseSuccessful;

    #endregion

    #region Registered scene objects

    public Player CurrentPlayer { get; set; }
    public ToolManager CurrentToolManager { get; set; }
    public UITabletManager CurrentUITabletManager { get; set; }
    public GameObject UICanvas { get; set; }

    #endregion

    #region Kept state

    /// <summary>
    /// True from a session's start until its end.
    /// </summary>
    public bool GameSessionInPlay { get; private set; }

    /// <summary>
    /// The session last started. It is kept after the session ends, so its totals can still be
    /// read until the next one starts.
    /// </summary>
    public GameSession CurrentGameSession { get; private set; }

    /// <summary>
    /// True while a physics object is held, from its selection until its release.
    /// </summary>
    public bool HasObjectSelected { get; private set; }

    /// <summary>
    /// Name of the environment last loaded ("Baja", "Oaxaca", "MexicoCity"); empty before any load
    /// and after that environment is unloaded.
    /// </summary>
    public string CurrentEnvironment { get; private set; }

    #endregion

    /// <summary>
    /// Subscribed here, before any script can subscribe, so the kept state is already up to date
    /// when the other listeners of the same event run.
    /// </summary>
    public GameInstance()
    {
        CurrentEnvironment = string.Empty;

        HandleGameSessionStarted += OnGameSessionStarted;
        HandleGameSessionEnded += OnGameSessionEnded;
        HandlePhysicsObjectSelected += OnPhysicsObjectSelected;
        HandlePhysicsObjectReleased += OnPhysicsObjectReleased;
        HandleEnvironmentLoaded += OnEnvironmentLoaded;
        HandleEnvironmentUnloaded += OnEnvironmentUnloaded;
    }

    private void OnGameSessionStarted(GameSession inGameSession)
    {
        CurrentGameSession = inGameSession;
        GameSessionInPlay = true;
    }

    private void OnGameSessionEnded(GameSession inGameSession)
    {
        GameSessionInPlay = false;
    }

    private void OnPhysicsObjectSelected(MoveablePhysicsObject inObject)
    {
        HasObjectSelected = true;
    }

    private void OnPhysicsObjectReleased(MoveablePhysicsObject inObject)
    {
        HasObjectSelected = false;
    }

    private void OnEnvironmentLoaded(string inEnvironmentName)
    {
        CurrentEnvironment = inEnvironmentName;
    }

    private void OnEnvironmentUnloaded(string inEnvironmentName)
    {
        CurrentEnvironment = string.Empty;
    }
}
