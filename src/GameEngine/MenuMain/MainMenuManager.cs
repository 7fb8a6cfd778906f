/*
 * Runs the title screen. On the first visit it shows a save warning and waits for button action
 * 37. It then fades each logo in and out with one DOTween sequence, and the sequence ends by
 * calling StartMainMenu; later visits go straight to StartMainMenu. StartMainMenu schedules music,
 * the title image, particles and the title menu with separate Invoke delays. Once the title menu
 * is up, _started opens the input handlers registered in OnEnable. ChangeMenu keeps exactly one
 * Switchable in currentMenu turned on, and every menu switch goes through it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Dandara.Audio;

public class MainMenuManager : Singleton<MainMenuManager> {
	/// <summary>
	/// Pairs a logo image with the sound played as its fade-in begins; PlayInSound is handed to the
	/// sequence as a callback.
	/// </summary>
	[System.Serializable] public struct LogoSetup {
		public Image image;
		public UISoundID inSound;
		public void PlayInSound() { PersistentSingleton<SoundFXManager>.instance.PlaySound( inSound ); }
	}

	/// <summary>
	/// Static, so it keeps its value across scene loads in the same run; StartMainMenu sets it, so
	/// returning to this scene skips the warning and logos.
	/// </summary>
	public static bool HAS_SHOWN_LOGOS = false;

    [Header("Save Warning Setup")]
    public CanvasGroup saveWarning;
    public Switchable nextButtonFeedback;

    [Header("Logos Setup")]
	public LogoSetup[] logos;
	public Image titleImage;
	public Ease logoInEase = Ease.InOutSine;
	public float logoInTime = 1f;
	public Ease logoOutEase = Ease.InOutQuad;
	public float logoOutTime = 3f;
	public GameObject particlesObject;

	[Header("Menu init setup")]
	public MusicID titleMusic = MusicID.MainTheme;
	public float musicInTime = 0.01f;
	public float imgInTime = 0.05f;
	public float menuInTime = 1.5f;
	public float particlesInTime = 1f;

	[Header("Sub Menus")]
	public Switchable titleMenu;
	public Switchable loadMenu;
	public Switchable creditsMenu;
	public Switchable optionsMenu;
    public Switchable languageMenu;

    [Header("User")]
    public Text usernameText;

    /// <summary>
    /// The menu currently turned on; null until the title menu appears and again after ShowWarning.
    /// </summary>
    Switchable currentMenu;

	Player _player;
	/// <summary>
	/// Stays false until TurnOnTitleMenu runs; while false, every input handler ignores presses,
	/// except options, which skips the logos.
	/// </summary>
	bool _started;
	/// <summary>
	/// Stays null until the warning is dismissed, so pressing options during the warning does
	/// nothing.
	/// </summary>
	Sequence _logosTweenSequence;
	bool clickedLogo;

	/// <summary>
	/// Awake runs before OnEnable, so _player is ready when OnEnable registers the delegates. Only
	/// map groups 1 and 8 are left enabled, and OnDisable turns those two off again.
	/// </summary>
	public void Awake() {
		_player = ReInput.players.GetPlayer( 0 );
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.DisableAllMaps();
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled( true, 1 );
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled( true, 8 );
		
		// Every sub-menu object is activated up front; after that, visibility is driven by TurnOn
		// and TurnOff rather than SetActive.
		titleMenu.gameObject.SetActive( true );
		loadMenu.gameObject.SetActive( true );
		creditsMenu.gameObject.SetActive( true );
		optionsMenu.gameObject.SetActive( true );
		languageMenu.gameObject.SetActive( true );
    }

	// Use this for initialization
	void Start() {
		// Clears any global audio pause so menu music and sounds can be heard.
		AudioListener.pause = false;

		if( !HAS_SHOWN_LOGOS ) {
			StartCoroutine( ShowLogos() );
		} else {
			StartMainMenu();
		}
	}

    /// <summary>
    /// Replays the warning and logos. currentMenu is cleared so the later ChangeMenu(titleMenu)
    /// doesn't return early and actually turns the title back on.
    /// </summary>
    public void ShowWarning() {
		StartCoroutine( ShowLogos() );
        TurnOffCurrentMenu();
        currentMenu = null;
    }

	IEnumerator ShowLogos() {
        clickedLogo = false;
        // Map group 9 stays enabled only while the warning and logos run; StartMainMenu disables
        // it.
        PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled( true, 9 );

        saveWarning.gameObject.SetActive( true );
        saveWarning.DOFade( 1f, 1 );
        yield return new WaitForSeconds( 1 );
        nextButtonFeedback.gameObject.SetActive( true );
        nextButtonFeedback.TurnOn();

        // Polls every frame with no timeout, so the coroutine waits here until action 37 is
        // pressed.
        while( !_player.GetButtonDown( 37 ) ) {
		    yield return null;
        }
        clickedLogo = true;
        saveWarning.DOFade( 0f, 1 );
        nextButtonFeedback.TurnOff();
        PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.Button );

        // Lets the one-second fades finish before the objects are deactivated.
        yield return new WaitForSeconds( 1 );

        nextButtonFeedback.gameObject.SetActive( false );
        saveWarning.gameObject.SetActive( false );

        // Appended steps run one after another. With the defaults, two logos take 0.1 + 2 × (1 +
        // 3) = 8.1 seconds before StartMainMenu runs.
        _logosTweenSequence = DOTween.Sequence();
		Color transparent = Color.white;
		transparent.a = 0f;
		_logosTweenSequence.AppendInterval( 0.1f );

		foreach( var logo in logos ) {
			// Every logo is made visible and fully transparent before the sequence starts, so none
			// shows before its turn.
			logo.image.gameObject.SetActive( true );
			logo.image.color = transparent;
			
			_logosTweenSequence.AppendCallback( logo.PlayInSound );
			_logosTweenSequence.Append( logo.image.DOFade( 1f, logoInTime ).SetEase( logoInEase ) );
			_logosTweenSequence.Append( logo.image.DOFade( 0f, logoOutTime ).SetEase( logoOutEase ) );
		}

		_logosTweenSequence.AppendCallback( StartMainMenu );
	}

	void DisableAllLogos() {
		foreach( var logo in logos ) {
			logo.image.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Reached from the sequence's final callback, from the options skip, or from Start. With the
	/// defaults, music starts at 0.01 s, the title image at 0.05 s, particles at 1 s and the title
	/// menu at 1.5 s, so input stays gated for 1.5 s. Invoke looks methods up by name, so renaming
	/// any of the four breaks it with no compile error.
	/// </summary>
	void StartMainMenu() {
        DisableAllLogos();
        PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled( false, 9 );
		HAS_SHOWN_LOGOS = true;

		Invoke( "MusicIn", musicInTime );
		Invoke( "FirstOnTitleImage", imgInTime );
		Invoke( "TurnOnTitleMenu", menuInTime );
		Invoke( "ParticlesIn", particlesInTime );
	}

	void ParticlesIn() {
		particlesObject.SetActive( true );
	}

	void MusicIn() {
		PersistentSingleton<MusicManager>.instance.ChangeMusic( titleMusic );
	}

	void FirstOnTitleImage() {
		titleImage.gameObject.SetActive( true );
	}

	void TurnOnTitleMenu() {
		ChangeMenu( titleMenu );
		_started = true;
	}

	/// <summary>
	/// All three handlers fire on ButtonJustPressed during Update.
	/// </summary>
	void OnEnable() {
		_player.AddInputEventDelegate( OnToggleOptions, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 17 );
		_player.AddInputEventDelegate( OnToggleCredits, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 18 );
        _player.AddInputEventDelegate( OnToggleRemoveMode, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 34 );
	}

	void OnDisable() {
		_player.RemoveInputEventDelegate( OnToggleOptions );
		_player.RemoveInputEventDelegate( OnToggleCredits );
        _player.RemoveInputEventDelegate( OnToggleRemoveMode );

		// Skips the map changes when the layout manager instance is null.
		if( PersistentSingleton<RewiredCategoryAndLayoutManager>.instance != null ) {
			PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled( false, 8 );
			PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled( false, 1 );
		}
	}

	/// <summary>
	/// Before the menu starts, this button skips the logos: it completes the sequence so the tweens
	/// jump to their end state, then starts the menu directly.
	/// </summary>
	void OnToggleOptions( InputActionEventData data ) {
		if( !_started ) {
			if( _logosTweenSequence != null ) { 
				_logosTweenSequence.Complete();
				StartMainMenu();
			}
			return;
		}

		// Pressing again while options is open returns to the title; from any other menu it opens
		// options.
		if( currentMenu == optionsMenu ) {
			PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.Return );
			ChangeMenu( titleMenu );
		} else {
			PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.Button );
			ChangeMenu( optionsMenu );
		}
	}

	void OnToggleCredits( InputActionEventData data ) {
		if( !_started ) {
			return;
		}

		if( currentMenu == creditsMenu ) {
			PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.Return );
			ChangeMenu( titleMenu );
		} else {
			PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.Button );
			ChangeMenu( creditsMenu );
		}
	}

    void OnToggleRemoveMode( InputActionEventData data ) {
		if( !_started ) {
			return;
		}

        // Flips between Load and Try_Delete; any other current value becomes Load. The sound
        // played matches the new mode.
        GameSaveWidget.GameSaveButtonBehaviour nextBehaviour = GameSaveWidget.CurrentBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Load ? GameSaveWidget.GameSaveButtonBehaviour.Try_Delete : GameSaveWidget.GameSaveButtonBehaviour.Load;

        switch( nextBehaviour ) {
            case GameSaveWidget.GameSaveButtonBehaviour.Load:
                PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.TrashIcon_Return );
                break;
            case GameSaveWidget.GameSaveButtonBehaviour.Try_Delete:
                PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.TrashIcon );
                break;
        }

		GameSaveWidget.ChangeCurrentBehaviour( nextBehaviour );
    }

	/// <summary>
	/// Does nothing before the menu has started, even if currentMenu is set.
	/// </summary>
	public void TurnOffCurrentMenu() {
		if( !_started ) {
			return;
		}

		if( currentMenu != null ) {
			currentMenu.TurnOff();
		}
	}

	/// <summary>
	/// Returns without change when the target is already current, so its TurnOn isn't repeated.
	/// From TurnOnTitleMenu, currentMenu is null and _started is still false, so only the TurnOn
	/// happens.
	/// </summary>
	public void ChangeMenu( Switchable menuToOpen ) {
		if( currentMenu == menuToOpen ) {
			return;
		}

		TurnOffCurrentMenu();

		currentMenu = menuToOpen;
		menuToOpen.TurnOn();
	}

	/// <summary>
	/// Always leaves the save widget in Load mode. Language returns to options and every other menu
	/// returns to the title; on the title itself only the sound plays.
	/// </summary>
	public void ButtonBack() {
		if( !_started ) {
			return;
		}

        GameSaveWidget.ChangeCurrentBehaviour( GameSaveWidget.GameSaveButtonBehaviour.Try_Delete );
        GameSaveWidget.ChangeCurrentBehaviour( GameSaveWidget.GameSaveButtonBehaviour.Load );

		PersistentSingleton<SoundFXManager>.instance.PlaySound( UISoundID.Return );
        if( currentMenu == languageMenu ) {
			ChangeMenu( optionsMenu );
        } else {
            ChangeMenu( titleMenu );
        }
	}

    public void SwitchUser() {
    }

	/// <summary>
	/// The username label is optional.
	/// </summary>
	public void UpdateActiveUser( string newUser ) {
		if( usernameText != null ) {
			usernameText.text = newUser;
		}
	}
}
