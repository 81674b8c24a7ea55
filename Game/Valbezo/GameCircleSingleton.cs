using UnityEngine;
using System;


namespace Valbezo
{
    /// <summary>
    /// Lazily created process-wide wrapper that owns the GameCircleManager object and reports the
    /// outcome of GameCircle.init once to a single waiting callback.
    /// </summary>
    public class GameCircleSingleton
    {
        // Following instruction are given to users who want to use GameCircle:
        // create a new GameObject in your scene.
        // and attach the GameCircleManager script to it.
        private static string _gameObjectName = "GameCircleManager";
        
        GameObject _gameObject = null;
        private Action<EUserGameCenterResult> _callbackInitialization = null;

        private bool _isInitialized = false;
        public bool IsInitialized {  get { return _isInitialized; } }

        private static GameCircleSingleton _instance = null;
        public static GameCircleSingleton Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameCircleSingleton();
                }
                return _instance;
            }
        }
        
        // ==============================================================================
        // EVENTS CALLBACKS 
        // ==============================================================================
        private void OnServiceReady()
        {
            // Handlers are removed before the callback runs, so a later ready or not-ready event
            // cannot reach a callback that has already been answered.
            Unsubscribe();
            Debug.Log("[UserGameCenterGameCircle] GameCircle sucessfully initialized");
            _isInitialized = true;
            if (_callbackInitialization != null)
            {
                _callbackInitialization(EUserGameCenterResult.Success);
                // Cleared after the call so the initialization callback fires at most once per
                // Initialize.
                _callbackInitialization = null;
            }
        }

        private void OnServiceNotReady(string error)
        {
            // Failure leaves IsInitialized false, so the next UserGameCenterGameCircle.Initialize
            // call runs this whole setup again.
            Unsubscribe();
            Debug.LogWarning("[UserGameCenterGameCircle] Cannot initialize GameCircle: " + error);
            _isInitialized = false;
            if (_callbackInitialization != null)
            {
                _callbackInitialization(EUserGameCenterResult.ErrorUnknown);
                _callbackInitialization = null;
            }
        }

        private void Unsubscribe()
        {
            GameCircleManager.serviceNotReadyEvent -= OnServiceNotReady;
            GameCircleManager.serviceReadyEvent -= OnServiceReady;
        }

        // ==============================================================================
        // PUBLIC METHODS 
        // ==============================================================================
        public void Initialize(Action<EUserGameCenterResult> completionCallback)
        {
            // initialize gamecircle singleton
            Debug.Log("[UserGameCenterGameCircle] Initializing Game Circle...");
            // The GameCircleManager object is created once; a retry or a call made while an init
            // is pending reuses it.
            if (_gameObject == null)
            {
                _gameObject = new GameObject( _gameObjectName );
                _gameObject.AddComponent<GameCircleManager>();				
                // Kept across scene loads so the ready events and later GameCircle callbacks still
                // have a receiver.
                GameObject.DontDestroyOnLoad(_gameObject);
            }
            // Only one pending callback is held; a second Initialize before the first completes
            // replaces it and the first caller is never answered.
            _callbackInitialization = completionCallback;

            // listen for ready event, once even when an earlier init is still pending
            Unsubscribe();
            GameCircleManager.serviceNotReadyEvent += OnServiceNotReady;
            // Handlers are subscribed before init is called so a ready event raised during init is
            // not missed.
            GameCircleManager.serviceReadyEvent += OnServiceReady;
            GameCircle.init(networkRequired: false, achievementsRequired: true, leaderboardsRequired: true, whispersyncRequired: true);
        }
    }
}
