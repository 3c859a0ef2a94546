// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, FB.Mobile, Constants, the result types; the SDK and
// Facebook are not here): a phone signed in to Facebook whose calls answer at once through their callbacks.
// App events are reported on the console; the app was not opened through an app link and has no deferred one.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
        string Ref { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public DateTime? LastRefresh { get; private set; }

        // A new token for the signed-in account, good for 60 days.
        internal static AccessToken Refresh()
        {
            DateTime now = DateTime.UtcNow;
            CurrentAccessToken = new AccessToken { TokenString = Guid.NewGuid().ToString("N"), ExpirationTime = now.AddDays(60), LastRefresh = now };
            return CurrentAccessToken;
        }
    }

    internal abstract class ResultBase : IResult
    {
        public string Error { get; protected set; }
        public string RawResult { get; protected set; }
        public bool Cancelled { get; protected set; }
        public override string ToString() { return GetType().Name + " " + (Error ?? RawResult); }
    }

    internal class AppLinkResult : ResultBase, IAppLinkResult
    {
        public string Url { get; private set; }
        public string TargetUrl { get; private set; }
        public string Ref { get; private set; }

        // url is null when no link opened the app.
        internal AppLinkResult(string url)
        {
            Url = TargetUrl = url ?? "";
            Ref = "";
            RawResult = "{\"url\":\"" + Url + "\",\"did_complete\":true}";
        }
    }

    internal class AccessTokenRefreshResult : ResultBase, IAccessTokenRefreshResult
    {
        public AccessToken AccessToken { get; private set; }

        internal AccessTokenRefreshResult(AccessToken token)
        {
            AccessToken = token;
            RawResult = "{\"access_token\":\"" + token.TokenString + "\",\"expiration_timestamp\":\""
                + new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds() + "\"}";
        }
    }

    public static class Constants
    {
        public static bool IsMobile { get { return true; } }
    }

    public static class FB
    {
        // The app's id from its Facebook settings (a placeholder: this build has no Facebook app).
        public static string AppId { get { return "000000000000000"; } }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string line = "Facebook: app event " + logEvent + " logged";
            if (valueToSum.HasValue)
                line += ", value " + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
            if (parameters != null)
                foreach (KeyValuePair<string, object> p in parameters)
                    line += ", " + p.Key + "=" + p.Value;
            Debug.Log(line);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            callback(new AppLinkResult(null));
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                AccessTokenRefreshResult result = new AccessTokenRefreshResult(AccessToken.Refresh());
                if (callback != null)
                    callback(result);
            }

            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                if (callback != null)
                    callback(new AppLinkResult(null));
            }
        }
    }
}
