using Dandara.Cheat;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;

// Inherits from PersistentSingleton
namespace Dandara.Analytics
{
    /// <summary>
    /// Manages server request concerning analytics -> Send info when needed and build basic topics
    /// </summary>
    public class AnalyticsManager : PersistentSingleton<AnalyticsManager>
    {
        private const string sendablesSaveID = "analyticsBuffer";

        #region static
        public static string UIEvent = "UI";
        public static string gameplayEvent = "Gameplay";
        #endregion
        
        UserInfo currentUser;

        string oldSceneName = string.Empty;
        InfoCounter _infoNumbers;
        internal InfoCounter InfoNumbers
        {
            get
            {
                if (_infoNumbers == null)
                {
                    _infoNumbers = new InfoCounter();
                    _infoNumbers.Load();
                }
                return _infoNumbers;
            }
        }

        public bool doesActuallySaveAndSend;
        public int chunkOfSendablesSize = 500;
        public int sizeOfSendablesBuffer = 5000;
        List<GeneralInfo> _sendablesBuffer = null;
        private bool sendablesLocked;

        delegate void DelOnSendablesUnlocked();
        DelOnSendablesUnlocked OnSendablesUnlocked;
        
        private List<GeneralInfo> SendablesBuffer
        {
            get
            {
                if(_sendablesBuffer == null)
                    LoadSendables();
                return _sendablesBuffer;
            }
        }

        static int livesWhenEnteredRoom;
        

        void Start()
        {
            currentUser = GetUserInfo();
            _infoNumbers = new InfoCounter();
            _infoNumbers.Load();
            LoadSendables();
        }
        
        public void OnEnable()
        {
            livesWhenEnteredRoom = -1;

            ScreenTransitionManager.OnTransitionBlackScreen += OnTransitionMiddle;

            StoryManager.eventUnlocked += OnEventUnlocked;

            if(PersistentSingleton<PowerupManager>.instance)
                PersistentSingleton<PowerupManager>.instance.onPowerupUnlock += OnPowerupGet;
        }

        public void OnDisable()
        {
            ScreenTransitionManager.OnTransitionBlackScreen -= OnTransitionMiddle;

            StoryManager.eventUnlocked -= OnEventUnlocked;


            if (PersistentSingleton<PowerupManager>.instance)
                PersistentSingleton<PowerupManager>.instance.onPowerupUnlock -= OnPowerupGet;
        }


        void OnTransitionMiddle(string nextSceneName)
        {
            if (oldSceneName != string.Empty)
            {
                PrepareToSendLater(new TransitionInfo()
                {
                    pos_room = nextSceneName,
                    pre_room = oldSceneName,
                    transition_number = InfoNumbers.CountAndGet(typeof(TransitionInfo))
                });
            }

            oldSceneName = nextSceneName;
        }

        public void OnEventUnlocked(StoryEvent eventID)
        {
            PrepareToSendLater(new StoryInfo()
            {
                room = SceneManager.GetActiveScene().name,
                story_event = (int)eventID,
                story_event_number = InfoNumbers.CountAndGet(typeof(StoryInfo)),
                quantity = 1
            });
        }
        public void OnPowerupGet(StoryEvent powerUpType, int alreadyGottenPowerups)
        {
            if (alreadyGottenPowerups == 1)
                return;
            PrepareToSendLater(new StoryInfo()
            {
                room = SceneManager.GetActiveScene().name,
                story_event = (int)powerUpType,
                story_event_number = InfoNumbers.CountAndGet(typeof(StoryInfo)),
                quantity = alreadyGottenPowerups + 1
            });
        }

        public static void OnSocial(string socialNetwork, string socialAction)
        {
            if (!PersistentSingleton<AnalyticsManager>.instance)
                return;
        }

        public static void OnHomePageVisited(string where)
        {
            if (!PersistentSingleton<AnalyticsManager>.instance)
                return;
        }

        public static void OnCredits()
        {
            if (!PersistentSingleton<AnalyticsManager>.instance)
                return;
        }
        /// <returns>A UserInfo with infos about the current user using the App</returns>
        private UserInfo GetUserInfo()
        {
            return new UserInfo()
            {
                device_uid = SystemInfo.deviceUniqueIdentifier,
                slot_id = SaveManager.GetUniqueSaveName(),
            };
        }
        /// <returns>A PlayInfo with current gameInfos</returns>
        private PlayInfo GetPlayInfo()
        {
            PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();

            return new PlayInfo()
            {
                positionObj = SerializableVector3.FromVector3(player.transform.position),
                ammo = player.Gun.ammo,
                health = player.Health.GetCurrentHealth(),
                maxHealth = player.Health.GetMaxHealth(),
                money = player.GetCurrentMoney(),
                datetime = DateTime.Now.ToString("o"),
                play_time = PersistentSingleton<GameManager>.instance.GetCurrentTimePlayed(),
                app_version = Application.version
            };
        }

#region internal_buffer
        void SaveSendables()
        {

            PersistentSingleton<SaveManager>.instance.Set(sendablesSaveID, SendablesBuffer, false);
        }
        private void LoadSendables()
        {
            Debug.Log("Loading sendables!");
            _sendablesBuffer = (List<GeneralInfo>)PersistentSingleton<SaveManager>.instance.Get(sendablesSaveID);
            if (_sendablesBuffer == null)
                _sendablesBuffer = new List<GeneralInfo>(sizeOfSendablesBuffer);

            foreach(var buffered in _sendablesBuffer)
            {
                Debug.Log("Loaded sendable:"+buffered.ToString());
            }
        }
        /// <summary>
        /// Tells the Manager that there are currently requests happening and no new requests should be made!
        /// </summary>
        private void LockSendables()
        {
            sendablesLocked = true;
        }

        /// <summary>
        /// Tells the Manager that all requests have been handled and new ones can be made!
        /// </summary>
        private void UnlockSendables()
        {
            if (!sendablesLocked)
                return;
            
            sendablesLocked = false;

            // InvokeOnSendablesUnlocked
            if (OnSendablesUnlocked != null)
            {
                OnSendablesUnlocked();

                OnSendablesUnlocked = null;
            }
        }
#endregion

        /// <summary>
        /// Returns an incremental number related to the amount of infos of a specific type that is sent by this device
        /// </summary>
        public int GetNumber(Type type)
        {
            return InfoNumbers.CountAndGet(type);
        }

        /// <summary>
        /// Returns an incremental number related to the amount of feedbacks sent
        /// </summary>
        public int GetFeedbackNumber()
        {
            return GetNumber(typeof(FeedbackInfo));
        }

        public void PrepareToSendFeedbackLater(FeedbackType feedback, string text)
        {
            Debug.Log("Sending feedback " + feedback.ToString() + " -> " + text);

            PrepareToSendLater(new FeedbackInfo()
            {
                feedback_number = this.InfoNumbers.CountAndGet(typeof(FeedbackInfo)),
                feedback_text = text,
                feedback_value = feedback.ToString(),
                room = SceneManager.GetActiveScene().name
            });
        }


        /// <summary>
        /// A logic check to see if analytics is running correctly
        /// </summary>
        /// <returns>True if analytics is running fine. False otherwise</returns>
        bool ShouldWork()
        {
            return enabled && doesActuallySaveAndSend && !CheatMode.IsInCheatMode;
        }

        /// <summary>
        /// Saves a Info to be sent later. Adds to to the Buffer to be sent when sendables are unlocked if they arent right now
        /// </summary>
        public void PrepareToSendLater(ISendableInfo toSend)
        {
            if (!ShouldWork())
                return;

            var info = new GeneralInfo(GetPlayInfo(), toSend);
            if (!sendablesLocked)
            {
                AddToBuffer(info);
                return;
            }
            OnSendablesUnlocked += () => AddToBuffer(info);
        }

        /// <summary>
        /// Adds a GeneralInfo to the end of the SendableBuffer. Saves the new buffer
        /// </summary>
        /// <param name="toSend">THe GeneralInfo to be sent</param>
        private void AddToBuffer(GeneralInfo toSend)
        {
            Debug.LogFormat("[ANALYTICS] Preparing a {0} to send later!", toSend.postParameterName);
            if (SendablesBuffer.Count < SendablesBuffer.Capacity)
            {
                SendablesBuffer.Add(toSend);
                SaveSendables();
            }
        }



        /// <summary>
        /// Treats a valid server return. We are not actually doing anything with it for now
        /// </summary>
        /// <param name="result"></param>
        private void OnPostSuccess(ServerCommunication.ServerResult result)
        {
            Debug.LogWarning("Received POST result!");

            foreach(var debug in result.debug)
            {
                Debug.Log("Debug: " + debug);
            }

            foreach(var error in result.error)
            {
                Debug.Log("Error: " + error);
            }

            Debug.Log("Output: " + result.output);
        }
        /// <summary>
        /// Displays the error that occured
        /// </summary>
        private void OnPostError(string ajaxErrorMessage, ServerCommunication.ServerResult result)
        {
            if(result != null)
            {
                foreach(var error in result.error)
                {
                    Debug.LogError("Error: " + error);
                }
                foreach(var debug in result.debug)
                {
                    Debug.LogWarning("Debug: " + debug);
                }
            }
            else
            {
                Debug.LogError("Ajax error: " + ajaxErrorMessage);
            }
        }
        /// <summary>
        /// Sends all of the GeneralInfos in the SendablesBuffer
        /// </summary>
        public void PostAllSendables()
        {
            if (SendablesBuffer.Count <= 0 || !ShouldWork())
            {
                Debug.Log("Nothing to send.");
                return;
            }

            StartCoroutine(PostAllSendablesOneChunkAtATime());
        }
        /// <summary>
        /// Sends all of the GeneralInfos in the SendablesBuffer. Does this one chunk at a time - Locks sendables during sending
        /// </summary>
        IEnumerator PostAllSendablesOneChunkAtATime()
        {
            bool returnedError = false;
            while (!returnedError && SendablesBuffer.Count > 0)
            {

                yield return PostSendablesAsync(GetNextFromChunk(chunkOfSendablesSize),
                //Success
                (ServerCommunication.ServerResult result) =>
                {
                    DeleteUsedChunk(chunkOfSendablesSize);
                    OnPostSuccess(result);
                },
                //Failure
                (string errorMessage, ServerCommunication.ServerResult result) =>
                {
                    returnedError = true;
                    OnPostError(errorMessage, result);
                });
            }

            Debug.Log("Coroutine to send ended!");
        }
        /// <summary>
        /// A IEnumerator that Locks sendables and sends a group of sendables asynchronously. Called in a coroutine Unlocks sendables at the end
        /// </summary>
        /// <param name="sendables">The enumerable with all sendables to be sent</param>
        /// <param name="onSuccess">The Action to be invoked if the server does not return a error</param>
        /// <param name="onError">The Action to be invoked if the server returns a error</param>
        IEnumerator PostSendablesAsync(IEnumerable<GeneralInfo> sendables, ServerCommunication.DelTreatServerResult onSuccess, ServerCommunication.DelTreatRequest onError)
        {
            LockSendables();

            yield return ServerCommunication.TestServerAndSend
                (GetUserInfo(), new List<GeneralInfo>(sendables), onSuccess, onError);

            UnlockSendables();
        }
        /// <summary>
        /// Returns the next "amount" of GeneralInfos from the buffer using a C# functionality -> yield return
        /// </summary>
        IEnumerable<GeneralInfo> GetNextFromChunk(int amount)
        {
            int i = 0;
            foreach (var data in SendablesBuffer)
            {
                yield return data;
                i++;
                if (i >= amount)
                    break;
            }
        }
        /// <summary>
        /// Deletes the first "amount" of GeneralInfos from the buffer and saves it
        /// </summary>
        void DeleteUsedChunk(int amount)
        {
            if (SendablesBuffer.Count <= amount)
            {
                SendablesBuffer.Clear();
                SaveSendables();
                return;
            }

            SendablesBuffer.RemoveRange(0, amount);
            SaveSendables();
        }
    }
}
