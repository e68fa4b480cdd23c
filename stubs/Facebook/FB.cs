// Stand-in for the Facebook SDK's sign-in (Facebook.Unity), only the calls the game makes: a login
// succeeds at once, on the next frame, for the user of the settings, and /me answers that user's
// first name. The settings come from FB_USER_ID and FB_FIRST_NAME; a test may set them, or make the
// next login answer an error, a cancel or an empty result. Not the maker's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
    }

    public enum LoginAnswer { Success, Error, Cancelled, Empty }

    public static class FB
    {
        public static string UserId = Environment.GetEnvironmentVariable("FB_USER_ID") ?? "100000000000001";
        public static string FirstName = Environment.GetEnvironmentVariable("FB_FIRST_NAME") ?? "Alex";
        /// <summary>How the next login answers; it goes back to Success after that login.</summary>
        public static LoginAnswer NextLogin = LoginAnswer.Success;

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LoginAnswer answer = NextLogin;
            NextLogin = LoginAnswer.Success;
            var result = new Result();
            if (answer == LoginAnswer.Error) result.Error = "Login failed";
            else if (answer == LoginAnswer.Cancelled) { result.Cancelled = true; result.RawResult = "{\"cancelled\":true}"; }
            else if (answer == LoginAnswer.Success)
            {
                AccessToken.CurrentAccessToken = new AccessToken { UserId = UserId, TokenString = "token-" + UserId };
                result.RawResult = "{\"user_id\":\"" + UserId + "\"}";
            }
            Console.WriteLine("[Facebook] login: " + answer);
            Engine.NextFrame(() => callback?.Invoke(result));
        }

        /// <summary>/me?fields=first_name gives the first name; /{id}/picture a blank picture.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new Result { RawResult = "{}" };
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query.StartsWith("/me")) { result.ResultDictionary["first_name"] = FirstName; result.RawResult = "{\"first_name\":\"" + FirstName + "\"}"; }
            else if (query.EndsWith("/picture")) result.Texture = new Texture2D(50, 50);
            Engine.NextFrame(() => callback?.Invoke(result));
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary.TryGetValue(key, out object o) && o is T t) { value = t; return true; }
            value = default(T);
            return false;
        }
    }
}
