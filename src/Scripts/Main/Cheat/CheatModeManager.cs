/*
 * Listens to four Rewired actions of player 0 and routes each press by state. Outside cheat mode,
 * each press is matched against cheatButtonOrder to unlock it. Inside cheat mode, left and right
 * cycle through a room list shown in a label, while up either travels to the shown room or applies
 * the next buff stage. Down either hides the label or removes buffs and leaves cheat mode. Whether
 * the room label is active is the only state that separates room selection from buffing, and Start
 * must run first because it registers the handlers and caches the player.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Cheat
{
	public class CheatModeManager : PersistentSingleton<CheatModeManager>
	{
		public enum CheatButton
		{
			Up,
			Down,
			Left,
			Right
		}

		/// <summary>
		/// Rewired action ids for the four cheat buttons; Start registers each one and OnDestroy
		/// removes it with the same arguments.
		/// </summary>
		private const int CheatUpActionId = 39;
		private const int CheatDownActionId = 40;
		private const int CheatLeftActionId = 41;
		private const int CheatRightActionId = 42;

		private Rewired.Player _rePlayer;
		private PlayerController _player;

		public GameObject invincibleFeedback;
		public CheatButton[] cheatButtonOrder;
		/// <summary>
		/// How far into cheatButtonOrder the unlock attempt has reached; BuffDown and a completed
		/// sequence both reset it.
		/// </summary>
		private int _currentCheatButtonIndex;

		[Space]
		public ChangeRoomControll changeRoomControll;

		[System.Serializable]
		public class ChangeRoomControll
		{
			public Text roomToGoFeedback;
			[SceneInfo]
			public string[] roomsToGo;

			private int _currentRoom;

			public void UpdateControll(CheatButton button)
			{
				// Nothing happens unless both MapManager and GameManager exist, since room names
				// and travel go through them.
				if(PersistentSingleton<MapManager>.instance == null || PersistentSingleton<GameManager>.instance == null)
				{
					return;
				}

				switch (button)
				{
					// Up hides the label and travels to the room currently shown, while Down only
					// hides it and keeps _currentRoom for the next time.
					case CheatButton.Up:
						EndControll();
						ChangeToScene(roomsToGo[_currentRoom]);
						break;
					case CheatButton.Down:
						EndControll();
						break;
					case CheatButton.Left:
						// The first Left or Right shows the label and also moves the index, so the
						// first room shown is a neighbour of the last selection.
						if (!IsOnControll())
						{
							StartControll();
						}

						UpdateCurrentRoom(_currentRoom - 1);
						break;
					case CheatButton.Right:
						if (!IsOnControll())
						{
							StartControll();
						}

						UpdateCurrentRoom(_currentRoom + 1);
						break;
					default:
						break;
				}
			}

			private void UpdateCurrentRoom(int val)
			{
				// C# % keeps the sign of the left operand, so stepping left from 0 with 5 rooms
				// gives -1 % 5 = -1, and adding the length brings it to 4.
				_currentRoom = val % roomsToGo.Length;
				if (_currentRoom < 0)
				{
					_currentRoom += roomsToGo.Length;
				}

				MapRoom mapRoom = PersistentSingleton<MapManager>.instance.map.GetRelatedMapRoom(roomsToGo[_currentRoom]);

				string msg = string.Empty;
				if(mapRoom != null)
				{
					Debug.Log("'" + mapRoom.GetAreaName() + "' '" + mapRoom.GetRoomName() + "'");

					// The label is the area name, then " - " and the room name. The room name is
					// skipped when it equals the area name, and the separator is skipped when
					// either part is empty: area "A" with room "B" gives "A - B", while "A" with
					// "A" gives "A".
					msg += mapRoom.GetAreaName();
						
					if(msg != mapRoom.GetRoomName())
					{
						if(msg != string.Empty && mapRoom.GetRoomName() != string.Empty)
						{
							msg += " - ";
						}

						msg += mapRoom.GetRoomName();
					}
				}
				else
				{
					// When no map room matches, the raw scene string is shown instead.
					msg = roomsToGo[_currentRoom];
				}

				roomToGoFeedback.text = msg;
			}

			public void StartControll()
			{
				roomToGoFeedback.gameObject.SetActive(true);
			}

			public void EndControll()
			{
				roomToGoFeedback.gameObject.SetActive(false);
			}

			public bool IsOnControll()
			{
				return roomToGoFeedback.gameObject.activeSelf;
			}

			private void ChangeToScene(string scene)
			{
				// Cheat travel always arrives at the Camp spawn using the Sleep transition.
				PersistentSingleton<GameManager>.instance.ChangeRoom(scene, SpawnID.Camp, ScreenTransitionManager.TransitionStyle.Sleep, true);
			}
		}

		private void Start()
		{
			_rePlayer = ReInput.players.GetPlayer(0);
			_rePlayer.AddInputEventDelegate(UpAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatUpActionId);
			_rePlayer.AddInputEventDelegate(DownAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatDownActionId);
			_rePlayer.AddInputEventDelegate(LeftAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatLeftActionId);
			_rePlayer.AddInputEventDelegate(RightAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatRightActionId);

			if (PersistentSingleton<GameManager>.instance != null)
			{
				_player = PersistentSingleton<GameManager>.instance.GetPlayer();
			}

			// The label starts hidden, so the first Up or Down in cheat mode acts on buffs rather
			// than on travel.
			changeRoomControll.EndControll();
		}

		private void OnDestroy()
		{
			if(_rePlayer != null)
			{
				_rePlayer.RemoveInputEventDelegate(UpAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatUpActionId);
				_rePlayer.RemoveInputEventDelegate(DownAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatDownActionId);
				_rePlayer.RemoveInputEventDelegate(LeftAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatLeftActionId);
				_rePlayer.RemoveInputEventDelegate(RightAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, CheatRightActionId);
			}
		}

		private void UpAction(Rewired.InputActionEventData data)
		{
			// Up and Down check the room label first and act on buffs only when it is hidden. Left
			// and Right always go to room selection in cheat mode.
			if (CheatMode.IsInCheatMode)
			{
				if(changeRoomControll.IsOnControll())
				{
					changeRoomControll.UpdateControll(CheatButton.Up);
				}
				else
				{
					BuffUp();
				}
			}
			else
			{
				TestUnlockCheatMode(CheatButton.Up);
			}
		}

		private void DownAction(Rewired.InputActionEventData data)
		{
			if (CheatMode.IsInCheatMode)
			{
				if (changeRoomControll.IsOnControll())
				{
					changeRoomControll.UpdateControll(CheatButton.Down);
				}
				else
				{
					BuffDown();
				}
			}
			else
			{
				TestUnlockCheatMode(CheatButton.Down);
			}
		}

		private void LeftAction(Rewired.InputActionEventData data)
		{
			if (CheatMode.IsInCheatMode)
			{
				changeRoomControll.UpdateControll(CheatButton.Left);
			}
			else
			{
				TestUnlockCheatMode(CheatButton.Left);
			}
		}

		private void RightAction(Rewired.InputActionEventData data)
		{
			if (CheatMode.IsInCheatMode)
			{
				changeRoomControll.UpdateControll(CheatButton.Right);
			}
			else
			{
				TestUnlockCheatMode(CheatButton.Right);
			}
		}


		/// <summary>
		/// Each call runs one stage and returns. The stages are: invincibility; then map and HUD;
		/// then all weapons, shield and the four stones; then the remaining power-ups with a status
		/// restore. A stage is passed over once it unlocks nothing, so repeated presses walk
		/// forward, and the last stage runs on every press after that.
		/// </summary>
		private void BuffUp()
		{
			PowerupManager powerUpManager = PersistentSingleton<PowerupManager>.instance;
			if (powerUpManager == null || _player == null)
			{
				return;
			}

			if (_player.Health.IsInvincibleForever() == false)
			{
				_player.Health.SetInvincibleForever(true);
				return;
			}

			// in order
			bool didUnlockSomething = false;
			if (powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_Map)))
			{
				didUnlockSomething = true;
			}

			if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.HUD_Unlock))
			{
				didUnlockSomething = true;
			}

			if(didUnlockSomething) return;
			didUnlockSomething = false;

			// weapons
			foreach (PlayerWeapons.Weapon weap in _player.Weapons.availableWeaponSet.weapons)
			{
				if (PersistentSingleton<StoryManager>.instance.UnlockEvent(weap.character.storyEvent))
				{
					didUnlockSomething = true;
					// Only weapons whose story event was newly unlocked by this call are added to
					// the player's weapons.
					PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.AddNewWeapon(weap.character.storyEvent);
				}
			}

			if (powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_Shield)))
			{
				didUnlockSomething = true;
			}
			if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Creation))
			{
				didUnlockSomething = true;
			}
			if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Dreams))
			{
				didUnlockSomething = true;
			}
			if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Intention))
			{
				didUnlockSomething = true;
			}
			if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Remembrance))
			{
				didUnlockSomething = true;
			}

			if (didUnlockSomething) return;

			// more skills
			powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_Health));
			powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_Ammo));
			powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_HealthFlask));
			powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_ManaFlask));
			powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_HealthFlaskUpgrade));
			powerUpManager.TryUnlockWithoutShow(powerUpManager.GetPowerup(StoryEvent.PU_ManaFlaskUpgrade));
			_player.RestoreStatus();
		}

		/// <summary>
		/// The first press removes permanent invincibility. A press while not invincible leaves
		/// cheat mode and resets unlock progress, and unlocked items are not taken back.
		/// </summary>
		private void BuffDown()
		{
			if (_player == null)
			{
				return;
			}

			if (_player.Health.IsInvincibleForever())
			{
				_player.Health.SetInvincibleForever(false);
			}
			else
			{
				_currentCheatButtonIndex = 0;
				CheatMode.IsInCheatMode = false;
			}
		}

		private void TestUnlockCheatMode(CheatButton button)
		{
			
			// On a wrong press, progress resets but the press still counts as the first step if it
			// matches cheatButtonOrder[0]. With the order Up, Up, Down, pressing Up three times
			// leaves the index at 1.
			if(cheatButtonOrder[_currentCheatButtonIndex] == button)
			{
				_currentCheatButtonIndex++;

				Debug.Log("Cheat Mode Forward! " + _currentCheatButtonIndex);
			}
			else
			{
				_currentCheatButtonIndex = 0;

				if(cheatButtonOrder[0] == button)
				{
					_currentCheatButtonIndex++;
				}

				Debug.Log("Cheat Mode Wrong go back to beginning! " + _currentCheatButtonIndex);
			}

			// Reaching the end sets cheat mode on (it does not toggle) and resets the index for
			// the next attempt.
			if(_currentCheatButtonIndex >= cheatButtonOrder.Length)
			{
				Debug.Log("Cheat Mode Activated! ");
				_currentCheatButtonIndex = 0;

				CheatMode.IsInCheatMode = true;
			}
		}
	}
}
