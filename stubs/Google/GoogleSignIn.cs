// Stand-in for Google sign-in as the game's web page runs it (the page's function clickLoginGoogle,
// which the game calls through Application.ExternalCall): on the next frame it answers the game's
// Login object as the page would, HandleGoogleLoginResult("id|email|token") for the user of
// GOOGLE_USER_ID and GOOGLE_EMAIL, or HandleGoogleLoginError when they are unset. Not Google's code.
using System;
using System.Linq;
using UnityEngine;

namespace Google
{
    public static class GoogleSignIn
    {
        internal static void SignIn()
        {
            string id = Environment.GetEnvironmentVariable("GOOGLE_USER_ID"), email = Environment.GetEnvironmentVariable("GOOGLE_EMAIL");
            bool signedIn = !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(email);
            Console.WriteLine("[Google] sign-in: " + (signedIn ? email : "no user set"));
            Engine.NextFrame(() =>
            {
                GameObject login = Engine.Live().FirstOrDefault(g => g.name == "Login" && g.activeInHierarchy);
                if (!login) return;
                if (signedIn) login.SendMessage("HandleGoogleLoginResult", id + "|" + email + "|token-" + id);
                else login.SendMessage("HandleGoogleLoginError", "No Google user");
            });
        }
    }
}
