// Stand-in for Soomla's profile (Soomla.Profile: SoomlaProfile, ProfileEvents, Provider, UserProfile; the Soomla SDK
// and the social networks are not here): sign-ins that answer at once, kept for this run of the app. Google,
// Facebook and Twitter sign in; Game Center is Apple's and fails on this (Android) phone. The rating page and
// screenshot uploads are reported on the console.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Profile
{
    public class Provider
    {
        public static readonly Provider FACEBOOK = new Provider("facebook");
        public static readonly Provider GOOGLE = new Provider("google");
        public static readonly Provider TWITTER = new Provider("twitter");
        public static readonly Provider GAME_CENTER = new Provider("gameCenter");

        private readonly string name;
        private Provider(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public class UserProfile
    {
        public Provider Provider;
        /// <summary>
        /// Only the provider is kept here. Soomla's UserProfile also carries the user's id, name
        /// and email from the social network.
        /// </summary>
        public UserProfile(Provider provider) { Provider = provider; }
    }

    public static class ProfileEvents
    {
        public static Action OnSoomlaProfileInitialized = delegate { };
        public static Action OnUserRatingEvent = delegate { };
        public static Action<Provider, bool, string> OnLoginStarted = delegate { };
        public static Action<UserProfile, bool, string> OnLoginFinished = delegate { };
        public static Action<Provider, bool, string> OnLoginCancelled = delegate { };
        public static Action<Provider, string, bool, string> OnLoginFailed = delegate { };
        public static Action<Provider> OnLogoutStarted = delegate { };
        public static Action<Provider> OnLogoutFinished = delegate { };
        public static Action<Provider, string> OnLogoutFailed = delegate { };
    }

    public static class SoomlaProfile
    {
        private static readonly HashSet<Provider> loggedIn = new HashSet<Provider>();

        // A fresh start of the app: nobody is signed in.
        public static void Initialize()
        {
            ProfileEvents.OnSoomlaProfileInitialized = Handlers.Live(ProfileEvents.OnSoomlaProfileInitialized);
            ProfileEvents.OnUserRatingEvent = Handlers.Live(ProfileEvents.OnUserRatingEvent);
            ProfileEvents.OnLoginStarted = Handlers.Live(ProfileEvents.OnLoginStarted);
            ProfileEvents.OnLoginFinished = Handlers.Live(ProfileEvents.OnLoginFinished);
            ProfileEvents.OnLoginCancelled = Handlers.Live(ProfileEvents.OnLoginCancelled);
            ProfileEvents.OnLoginFailed = Handlers.Live(ProfileEvents.OnLoginFailed);
            ProfileEvents.OnLogoutStarted = Handlers.Live(ProfileEvents.OnLogoutStarted);
            ProfileEvents.OnLogoutFinished = Handlers.Live(ProfileEvents.OnLogoutFinished);
            ProfileEvents.OnLogoutFailed = Handlers.Live(ProfileEvents.OnLogoutFailed);
            loggedIn.Clear();
            ProfileEvents.OnSoomlaProfileInitialized?.Invoke();
        }

        public static void Login(Provider provider)
        {
            // Soomla's Login takes a payload that its login events hand back. This stub's Login
            // takes none, so every event reports an empty payload, and the auto-login flag is
            // always false.
            ProfileEvents.OnLoginStarted?.Invoke(provider, false, "");
            if (provider == null || provider == Provider.GAME_CENTER)
            {
                ProfileEvents.OnLoginFailed?.Invoke(provider, "Soomla profile: " + (provider == null ? "no provider" : provider + " is not available on this device"), false, "");
                return;
            }
            loggedIn.Add(provider);
            Debug.Log("Soomla profile: signed in to " + provider);
            ProfileEvents.OnLoginFinished?.Invoke(new UserProfile(provider), false, "");
        }

        public static void Logout(Provider provider)
        {
            ProfileEvents.OnLogoutStarted?.Invoke(provider);
            loggedIn.Remove(provider);
            Debug.Log("Soomla profile: signed out of " + provider);
            ProfileEvents.OnLogoutFinished?.Invoke(provider);
        }

        public static bool IsLoggedIn(Provider provider)
        {
            return provider != null && loggedIn.Contains(provider);
        }

        public static void OpenAppRatingPage()
        {
            Debug.Log("Soomla profile: app rating page opened");
            ProfileEvents.OnUserRatingEvent?.Invoke();
        }

        // Soomla takes the screenshot at the end of the frame on the given behaviour; here the upload is reported.
        public static void UploadCurrentScreenShot(MonoBehaviour mb, Provider provider, string title, string message)
        {
            if (IsLoggedIn(provider))
                Debug.Log("Soomla profile: screenshot uploaded to " + provider + ": \"" + title + "\" " + message);
            else
                Debug.Log("Soomla profile: screenshot not uploaded, not signed in to " + provider);
        }
    }
}
