// Stand-in for the third-party top-down game kit (MoreMountains.Tools, .TopDownEngine,
// .FeedbacksForThirdParty): the members the game's scripts call, written from those calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace MoreMountains.Tools
{
    public class MMStateMachine<T> where T : struct, Enum
    {
        public T CurrentState { get; private set; }

        public void ChangeState(T newState) => CurrentState = newState;
    }

    /// <summary>
    /// Made on first use, on an object of its own.
    /// </summary>
    public class MMPersistentSingleton<T> : MonoBehaviour where T : Component
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return s_instance;
            }
        }
    }

    /// <summary>
    /// Counts CurrentTime down by the frame time to 0 until it is stopped.
    /// </summary>
    public class MMCountdown : MonoBehaviour
    {
        public float CurrentTime;
        /// <summary>Raised once, when CurrentTime reaches 0 while the countdown runs.</summary>
        public UnityEvent CountdownEnded = new UnityEvent();
        private bool m_running = true;

        private void Update()
        {
            if (m_running)
            {
                CurrentTime = Math.Max(0, CurrentTime - Time.deltaTime);
                if (CurrentTime == 0)
                {
                    m_running = false;
                    CountdownEnded.Invoke();
                }
            }
        }

        public void StopCountdown() => m_running = false;
    }
}

namespace MoreMountains.TopDownEngine
{
    public class CharacterStates
    {
        public enum CharacterConditions
        {
            Normal,
            Paused,
            Dead
        }
    }

    public class Character : MonoBehaviour
    {
        public MoreMountains.Tools.MMStateMachine<CharacterStates.CharacterConditions> ConditionState = new MoreMountains.Tools.MMStateMachine<CharacterStates.CharacterConditions>();
    }

    public class TopDownController : MonoBehaviour
    {
        public Vector3 CurrentDirection;
    }

    public class CharacterAbility : MonoBehaviour
    {
        protected TopDownController _controller => GetComponent<TopDownController>();
    }

    public class LevelManager : MonoBehaviour
    {
        public static LevelManager Instance { get; private set; }

        public List<Character> Players;

        private void Awake()
        {
            Instance = this;
        }
    }

    public class GameManager : MoreMountains.Tools.MMPersistentSingleton<GameManager>
    {
        public bool Paused;
    }

    public class LevelSelector : MonoBehaviour
    {
        public string LevelName;

        public void GoToLevel() => SceneManager.LoadScene(LevelName);
    }
}

namespace MoreMountains.FeedbacksForThirdParty
{
    /// <summary>
    /// Play writes one log line with the colour and duration, standing for the drawn effect.
    /// </summary>
    public class MMVignetteShaker : MonoBehaviour
    {
        public Color TargetColor;
        public float ShakeDuration = 0.2f;
        public bool AlwaysResetTargetValuesAfterShake;

        public void Play() => Debug.Log($"Vignette shake: {TargetColor} for {ShakeDuration} s");
    }
}
