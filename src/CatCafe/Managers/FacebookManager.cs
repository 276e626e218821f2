/*
 * Wraps the Facebook Unity SDK for sign-in, profile lookup and app-event logging. Login
 * initialises the SDK if needed and calls itself again from the init callback. It then either
 * reuses a valid existing session or prompts for read permissions, and passes the user id and
 * token string to the caller's success callback. ProfileName is filled in asynchronously by a
 * Graph request after login and cleared by Logout. The event-logging methods do nothing unless
 * IsLoggedIn holds.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Managers
{
    public class FacebookManager
    {
        public string ProfileName { get; private set; }

        /// <summary>
        /// Read permissions requested by the login prompt.
        /// </summary>
        private static readonly List<string> facebookPermissions = new List<string> { "public_profile", "email" };

        public bool IsInitialized => FB.IsInitialized;

        /// <summary>
        /// FB.IsInitialized is tested first so the login state is only read from an initialised
        /// SDK.
        /// </summary>
        public bool IsLoggedIn => FB.IsInitialized && FB.IsLoggedIn;

        public void Login(Action<string, string> onLoginSuccessful, Action onLoginCancelled, Action onLoginFailed)
        {
            Debug.Log("Account is registered with facebook, attempt facebook login");

            // Initialise facebook
            if (FB.IsInitialized)
            {
                // An existing SDK session is reused only when the current access token also has a
                // non-empty token string and user id; otherwise the user is prompted again.
                if (FB.IsLoggedIn && AreFacebookAuthCredentialsOK())
                {
                    Debug.Log("Facebook already logged in");
                    // The name request completes later, so ProfileName can still be null when
                    // onLoginSuccessful runs on the next line.
                    GetProfileName((name) => { ProfileName = name; }); // Called to populate ProfileName variable.
                    onLoginSuccessful?.Invoke(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
                }
                else
                {
                    // Login facebook
                    Debug.Log("Facebook not logged in, OR credentials not OK - prompt user to login with facebook");
                    FB.LogInWithReadPermissions(facebookPermissions, (ILoginResult result) =>
                    {
                        // Only the SDK login state is checked, so any result that leaves it logged
                        // out is reported through onLoginCancelled; onLoginFailed is reached only
                        // when initialisation fails.
                        if (FB.IsLoggedIn)
                        {
                            Debug.Log("Facebook successfully logged in");
                            LogAppActivationEvent();
                            GetProfileName((name) => { ProfileName = name; }); // Called to populate ProfileName variable.
                            onLoginSuccessful?.Invoke(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
                        }
                        else
                        {
                            Debug.Log("Facebook login cancelled");
                            onLoginCancelled?.Invoke();
                        }
                    });
                }
            }
            else
            {
                FB.Init(() =>
                {
                    // Re-entering Login after a successful init takes the initialised branch
                    // above.
                    if (FB.IsInitialized)
                        Login(onLoginSuccessful, onLoginCancelled, onLoginFailed);
                    else
                    {
                        Debug.Log("Failed to initialize facebook SDK");
                        onLoginFailed?.Invoke();
                    }
                }, null);
            }
        }

        public void Logout()
        {
            ProfileName = null;
            FB.LogOut();
        }

        public void GetProfileName(Action<string> onFacebookNameRetrieved)
        {
            FB.API("/me?fields=name", HttpMethod.GET, (IGraphResult result) =>
            {
                string name = null;
                // On a Graph error the callback receives null instead of a name.
                if (result.Error == null)
                    name = result.ResultDictionary["name"].ToString();
                onFacebookNameRetrieved.Invoke(name);
            });
        }

        public void LogAppActivationEvent()
        {
            if (IsLoggedIn)
                FB.ActivateApp();
        }

        public void LogIAPEvent(double price, string currency, string SKU, string id)
        {
            if (IsLoggedIn)
            {
                Dictionary<string, object> eventParameters = new Dictionary<string, object>
                {
                    { "SKU", SKU },
                    { "ShopPackID", id }
                };

                // The price is narrowed to float, so for example 4.99 is sent as the nearest float
                // value.
                FB.LogPurchase((float)price, currency, eventParameters);
            }
        }

        bool AreFacebookAuthCredentialsOK()
        {
            var accessToken = AccessToken.CurrentAccessToken;
            if (accessToken == null)
                return false;

            if (string.IsNullOrEmpty(accessToken.TokenString) || string.IsNullOrEmpty(accessToken.UserId))
                return false;

            return true;
        }
    }
}
