/*
 * Connects the game's UI toggles to sign-in for Google Play services and the Soomla Profile
 * providers (Google, Facebook, Twitter), sets up the Soomla store, and handles sharing and the
 * no-ads item. Init must run first: it subscribes the profile and store event handlers,
 * initializes the store with StoreProducts and then the profile module, and calls the sync
 * callback. Toggle clicks call Login or Logout, and Soomla then raises started and then finished,
 * cancelled or failed events. startAuth and endAuth turn these events into disabling a toggle and
 * later restoring its state. The mLoginToggleEnabled flag is shared by all of these paths so that
 * setting a toggle from code does not start another login.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

using Soomla;
using Soomla.Store;
using Soomla.Levelup;
using Soomla.Profile;

public class CaravanSoomla : MonoBehaviour
{
    public Toggle GoogleLoginToggle;
    public UnityEngine.UI.Image GoogleImage;
    public UnityEngine.UI.Image GoogleChecked;

    public Toggle GooglePlusLoginToggle;
    public UnityEngine.UI.Image GooglePlusImage;
    public UnityEngine.UI.Image GooglePlusChecked;

    public Toggle FacebookLoginToggle;
    public UnityEngine.UI.Image FacebookImage;
    public UnityEngine.UI.Image FacebookChecked;

    public Toggle TwitterLoginToggle;
    public UnityEngine.UI.Image TwitterImage;
    public UnityEngine.UI.Image TwitterChecked;

    /// <summary>
    /// Stored by Init and invoked once at its end.
    /// </summary>
    private Action mOnSyncFinished;
    private Action<bool> mLoginCallback;

    /// <summary>
    /// Google Play services sign-in state, set by the sign-in callback and by LogoutGoogle. It is
    /// separate from mLoggedInGooglePlus, which tracks Soomla's GOOGLE provider.
    /// </summary>
    private bool mLoggedInGoogle = false;
    private bool mLoggedInGooglePlus = false;
    private bool mLoggedInFacebook = false;
    private bool mLoggedInTwitter = false;


    /// <summary>
    /// Guard checked by every Toggle*Login method: while it is false they return without acting.
    /// Code clears it around each change it makes to isOn, because setting isOn raises the toggle's
    /// value-changed event, which may be wired to those methods.
    /// </summary>
    private bool mLoginToggleEnabled = false;

    void Awake()
    {
        // All toggles start off, and the guard stays cleared while they are reset so that no login
        // or logout is triggered.
        mLoginToggleEnabled = false;
        if(GoogleLoginToggle != null)
            GoogleLoginToggle.isOn = false;
        if(GooglePlusLoginToggle != null)
            GooglePlusLoginToggle.isOn = false;
        if (FacebookLoginToggle != null)
            FacebookLoginToggle.isOn = false;
        if (TwitterLoginToggle != null)
            TwitterLoginToggle.isOn = false;
        mLoginToggleEnabled = true;
    }

    public void Init(Action onSyncFinished)
    {
        mOnSyncFinished = onSyncFinished;

        ProfileEvents.OnSoomlaProfileInitialized += onProfileInitialized;

        Soomla.Profile.ProfileEvents.OnUserRatingEvent += onUserRatingEvent;

        ProfileEvents.OnLoginStarted += onLoginStarted;
        ProfileEvents.OnLoginFinished += onLoginFinished;
        ProfileEvents.OnLoginCancelled += onLoginCancelled;
        ProfileEvents.OnLoginFailed += onLoginFailed;

        ProfileEvents.OnLogoutStarted += onLogoutStarted;
        ProfileEvents.OnLogoutFinished += onLogoutFinished;
        ProfileEvents.OnLogoutFailed += onLogoutFailed;

        StoreEvents.OnMarketPurchase += onMarketPurchase;

        // The store is initialized before the profile, and the handlers above are subscribed
        // before either, so they are in place before initialization can raise events. Calling Init
        // twice would subscribe every handler twice.
        SoomlaStore.Initialize(new StoreProducts());
        SoomlaProfile.Initialize();

        // Called synchronously right after initialization is requested, not after a completion
        // event; a null callback throws here.
        mOnSyncFinished();
    }

    // ---- LOGIN ----
    public void ToggleGoogleLogin()
    {
        if (mLoginToggleEnabled)
        {
            // Google goes through GameController's Play services rather than Soomla, unlike the
            // other toggles.
            if (mLoggedInGoogle)
                LogoutGoogle();
            else
                LoginGoogle();
        }
    }

    public void ToggleGooglePlusLogin()
    {
        if (mLoginToggleEnabled)
        {
            // Uses Soomla's GOOGLE provider. The resulting state arrives later through the login
            // and logout events and endAuth.
            if (mLoggedInGooglePlus)
                SoomlaProfile.Logout(Provider.GOOGLE);
            else
                SoomlaProfile.Login(Provider.GOOGLE);
        }
    }

    public void ToggleFacebookLogin()
    {
        if (mLoginToggleEnabled)
        {
            if (mLoggedInFacebook)
                SoomlaProfile.Logout(Provider.FACEBOOK);
            else
                SoomlaProfile.Login(Provider.FACEBOOK);
        }
    }

    public void ToggleTwitterLogin()
    {
        if (mLoginToggleEnabled)
        {
            if (mLoggedInTwitter)
                SoomlaProfile.Logout(Provider.TWITTER);
            else
                SoomlaProfile.Login(Provider.TWITTER);
        }
    }

    public bool LoggedInGoogle
    {
        get
        {
            return mLoggedInGoogle;
        }
    }

    public void LoginGoogle()
    {
        LoginGoogle(false);
    }

    public void LoginGoogle(bool silent)
    {
        // The toggle stays disabled until the sign-in callback runs, which blocks repeated taps.
        if (GoogleLoginToggle != null)
            GoogleLoginToggle.enabled = false;

        GameController.Instance.PlayServices.SignIn((success) =>
        {
            mLoggedInGoogle = success;
            if (GoogleLoginToggle != null)
            {
                // The guard is cleared so that setting isOn does not call ToggleGoogleLogin again.
                mLoginToggleEnabled = false;
                GoogleLoginToggle.isOn = success;
                mLoginToggleEnabled = true;
                GoogleLoginToggle.enabled = true;
            }

            // Only a successful sign-in sets the GoogleSignedIn preference to 1. A failure leaves
            // it unchanged, and the save is skipped if the value is already 1.
            if(success)
            {
                if(PlayerPrefs.GetInt("GoogleSignedIn", 0) == 0)
                {
                    PlayerPrefs.SetInt("GoogleSignedIn", 1);
                    PlayerPrefs.Save();
                }
            }
        }, silent);
    }

    public void LogoutGoogle()
    {
        GameController.Instance.PlayServices.SignOut();
        mLoggedInGoogle = false;
        // The toggle is touched only if it is on, so no value-changed event fires when it is
        // already off.
        if(GoogleLoginToggle != null && GoogleLoginToggle.isOn)
        {
            mLoginToggleEnabled = false;
            GoogleLoginToggle.isOn = false;
            mLoginToggleEnabled = true;
        }
        // Clears the stored preference so that it reads 0 after sign-out, saving only when it was
        // 1.
        if(PlayerPrefs.GetInt("GoogleSignedIn", 0) == 1)
        {
            PlayerPrefs.SetInt("GoogleSignedIn", 0);
            PlayerPrefs.Save();
        }

        //Close the caravan match if we were in one
        if(GameController.Instance.GameScreen == GameScreens.Caravan && GameController.Instance.mCurrentGame != null
            && GameController.Instance.mCurrentGame.IsMultiplayer)
        {
            // After sign-out, a multiplayer caravan match is left by returning to the deck
            // builder.
            GameController.Instance.ShowDeckBuilder();
        }

    }

    // Login events
    private void startAuth(Provider provider)
    {
        // Disables the matching toggle while Soomla works; Provider.GOOGLE maps to the Google Plus
        // toggle here. Any other provider is ignored.
        if (provider == Provider.GOOGLE) {
            if (GooglePlusLoginToggle != null)
                GooglePlusLoginToggle.enabled = false;
	    }
	    if (provider == Provider.FACEBOOK) {
            if (FacebookLoginToggle != null)
                FacebookLoginToggle.enabled = false;
	    } 
	    if (provider == Provider.TWITTER) {
            if (TwitterLoginToggle != null)
                TwitterLoginToggle.enabled = false;
	    }
    }
    
    private void endAuth(Provider provider, bool loggedIn)
    {
        // The guard is cleared for the whole update so that setting isOn cannot start a new login.
        // The stored logged-in flag changes only when that provider's toggle exists.
        mLoginToggleEnabled = false;
	    if (provider == Provider.GOOGLE) {
            if (GooglePlusLoginToggle != null) {
                GooglePlusLoginToggle.enabled = true;
                GooglePlusLoginToggle.isOn = loggedIn;
                mLoggedInGooglePlus = loggedIn;
            }
        }
	    if (provider == Provider.FACEBOOK) {
            if (FacebookLoginToggle != null) {
                FacebookLoginToggle.enabled = true;
                FacebookLoginToggle.isOn = loggedIn;
                mLoggedInFacebook = loggedIn;
            }
	    } 
	    if (provider == Provider.TWITTER) {
            if (TwitterLoginToggle != null) {
                TwitterLoginToggle.enabled = true;
                TwitterLoginToggle.isOn = loggedIn;
                mLoggedInTwitter = loggedIn;
            }
	    }
        mLoginToggleEnabled = true;
    }

    private void onLoginStarted(Provider provider, bool autoLogin, string payload) {
	    startAuth (provider);
    }
    
    /// <summary>
    /// The provider is read from the returned profile because this event has no provider argument.
    /// </summary>
    private void onLoginFinished(UserProfile userProfileJson, bool autoLogin, string payload) {
	    endAuth (userProfileJson.Provider, true);
    }
    
    private void onLoginCancelled(Provider provider, bool autoLogin, string payload) {
	    endAuth (provider, false);
    }
    
    private void onLoginFailed(Provider provider, string message, bool autoLogin, string payload) {
	    LogError(message);
	    endAuth (provider, false);
    }
    
    private void onLogoutStarted(Provider provider) {
	    startAuth (provider);
    }
    
    private void onLogoutFinished(Provider provider) {
	    endAuth (provider, false);
    }
    
    private void onLogoutFailed(Provider provider, string message) {
	    LogError(message);
	    // A failed logout keeps the toggle on and the state logged in.
	    endAuth (provider, true);
    }

    private void onProfileInitialized()
    {
    }

    private void onUserRatingEvent()
    {
    }

    public bool ShowAds
    {
        get
        {
            return StoreInventory.GetItemBalance(StoreProducts.NO_ADS_LTVG.ItemId) != 0;
        }
    }

    private void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        // Any market purchase, including a card pack, grants one no-ads item when the balance is
        // zero, so repeated purchases leave the balance at 1.
        if(StoreInventory.GetItemBalance(StoreProducts.NO_ADS_LTVG.ItemId) == 0)
            StoreInventory.GiveItem(StoreProducts.NO_ADS_LTVG.ItemId, 1);
    }
   
   public void OnGameOver(CaravanGame game)
    {
    }

    public void ShareSomething()
    {
        SoomlaProfile.OpenAppRatingPage();
    }

    Soomla.Profile.Provider GetProvider(string providerName)
    {
        // Matching is exact and case-sensitive; any other name yields null, which ShareGameScreen
        // passes on.
        if (providerName == "GOOGLE") return Provider.GOOGLE;
        else if (providerName == "FACEBOOK") return Provider.FACEBOOK;
        else if (providerName == "TWITTER") return Provider.TWITTER;
        else if (providerName == "GAME_CENTER") return Provider.GAME_CENTER;
        else return null;
    }

    public void ShareGameScreen(string providerName)
    {
        ShareGameScreen(GetProvider(providerName));
    }

    public void ShareGameScreen(Provider provider)
    {
        //Auto log them in
        if(!SoomlaProfile.IsLoggedIn(provider))
        {
            Soomla.Profile.SoomlaProfile.Login(provider);
        }

        // Checked again because Login may complete later. If the player is not yet logged in, no
        // screenshot is uploaded on this call.
        if(SoomlaProfile.IsLoggedIn(provider))
        {
            SoomlaProfile.UploadCurrentScreenShot(this, provider, Translate.ShareScreenTitle, Translate.ShareScreenMessage);
        }
    }

    private void LogError(string message)
    {
        Debug.LogWarning(message);
        // The warning is always logged; the in-game notification appears only in debug versions.
        if(GameController.Instance.DebugVersion)
            GameController.Instance.Notifications.ShowNotification(message, 2);
    }
}
