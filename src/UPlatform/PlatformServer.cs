/*
 * Client for a game backend's HTTP API. Each call joins urlBase with a path from
 * Constants.UrlEndpoints, creates a RequestHandler and serialises its body with Json.NET. The
 * response goes to a data object built around the caller's delegate, or to an empty callback.
 * Login records the device id and the caller has to fill AccessToken. The protected calls pass
 * through SetCredentials, which throws unless both are present, so Login and the token must come
 * first; settings, recovery and error logging need no or only optional credentials.
 */
using CI.HttpClient;
using Newtonsoft.Json;
using System;
using System.Text;
using UnityEngine;

namespace UPlatform
{
  /// <summary>
  /// GameData needs a parameterless constructor; both type parameters are passed on to UserData and
  /// UserGame in the user calls.
  /// </summary>
  public class PlatformServer<GameData, TPublicData> : IPlatformServer where GameData : new()
  {
    private string urlBase;
    private string deviceId;
    /// <summary>
    /// Nothing in this class assigns it except the constructor, which clears it, so it has to be
    /// set from outside before any call that goes through SetCredentials.
    /// </summary>
    public string AccessToken;

    public PlatformServer(string url)
    {
      this.urlBase = url;
      this.AccessToken = null;
    }

    public void SetUrlBase(string url)
    {
      this.urlBase = url;
    }

    /// <summary>
    /// Login is the only method that records deviceId, so it must run before every call using
    /// SetCredentials. It sends no Authorization header, and the deviceId argument goes in the
    /// device-id header rather than the body.
    /// </summary>
    public void Login(string deviceId, 
                        string userId, 
                        string storeUserId, 
                        int socialType, 
                        string access_token, 
                        ProcessLoginDelegate loginDelegate)
    {
      // The anonymous type's property names become the JSON keys, giving
      // {"userId":…,"storeUserId":…,"socialType":…,"access_token":…}.
      var loginData = new {
        userId,
        storeUserId,
        socialType,
        access_token
      };

      string jsonBody = JsonConvert.SerializeObject(loginData);
      string callUrl = this.urlBase + Constants.UrlEndpoints["LOGIN"];
      var handler = new RequestHandler(callUrl);
      this.deviceId = deviceId;
      handler.SetHeader("device-id", deviceId);

      var data = new LoginData(loginDelegate);
      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void AddAccount(UserAccountStruct userAccount,
                            EmptyDataDelegate addAccountDelegate)
    {
      string jsonBody = JsonConvert.SerializeObject(userAccount);
      string callUrl = this.urlBase + Constants.UrlEndpoints["ADD_ACCOUNT"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new EmptyData(addAccountDelegate);
      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void GetUser(ProcessUserDelegate<UserData<GameData, TPublicData>> userDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["GETUSER"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new UserData<GameData, TPublicData>(userDelegate);
      handler.PerformGet(data.ProcessStringResponse);
    }

    public void SaveUser(User user,
                          UserGame<TPublicData> userGame,
                          GameData userGameBuckets,
                          bool returnUser,
                          ProcessUserDelegate<UserData<GameData, TPublicData>> userDelegate)
    {
      string bucketJson = null;
      // A null bucket object becomes a null string, which the string overload then leaves out of
      // the body.
      if(userGameBuckets != null)
      {
        bucketJson = JsonConvert.SerializeObject(userGameBuckets);
      }
      this.SaveUser(user, userGame, bucketJson, returnUser, userDelegate);
    }

    public void SaveUser(User user,
                          UserGame<TPublicData> userGame,
                          string userGameBucketsJson,
                          bool returnUser,
                          ProcessUserDelegate<UserData<GameData, TPublicData>> userDelegate)
    {
      returnUser = true; // Currently, the payload will not save unless this parameter is sent in however false value is acceptable

      // The body is assembled by hand so the bucket JSON string is embedded as a nested object
      // rather than re-serialised as a quoted string. Each field appends a trailing comma, and the
      // return_user entry, always written because returnUser is forced true, closes the list. With
      // only user and userGame the body is {"user":{…},"userGame":{…},"return_user": true}.
      StringBuilder jsonBuilder = new StringBuilder("{");
      if(user != null)
      {
        jsonBuilder.AppendFormat("\"user\":{0},", JsonConvert.SerializeObject(user));
      }
      if(userGame != null)
      {
        jsonBuilder.AppendFormat("\"userGame\":{0},", JsonConvert.SerializeObject(userGame));
      }
      if(!string.IsNullOrEmpty(userGameBucketsJson)) 
      {
        jsonBuilder.AppendFormat("\"userGameBucket\":{0},", userGameBucketsJson);
      }
      if(returnUser)
      {
        jsonBuilder.Append("\"return_user\": true");
      }
      jsonBuilder.Append("}");
      string jsonBody = jsonBuilder.ToString();
      string callUrl = this.urlBase + Constants.UrlEndpoints["SAVEUSER"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);
      // Saves are sent as full payloads with sequence 0; MarkAsRead sends the same headers to the
      // same endpoint.
      handler.SetHeader("is-diff", "n");
      handler.SetHeader("save-seq", "0");

      var data = new UserData<GameData, TPublicData>(userDelegate);
      // Unlike GetUser, which passes the response as a string, the save response is handed over as
      // bytes.
      handler.PostJson(jsonBody, data.ProcessBytesResponse);
    }

    public void GetSettings(ProcessJsonDelegate settingsDelegate)
    {
      // The settings request carries no credentials, so it can run before Login.
      string callUrl = this.urlBase + Constants.UrlEndpoints["SETTINGS"];
      var handler = new RequestHandler(callUrl);

      var data = new JsonData(settingsDelegate);
      handler.PerformGet(data.ProcessResponse);
    }

    public void ConfirmIAP(IAPConfirmationData purchaseData, ConfirmIAPDelegate iapDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["CONFIRM_IAP"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      string jsonBody = JsonConvert.SerializeObject(purchaseData);

      var data = new IAPData(iapDelegate);
      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void CloseIAPTransaction(string transactionId)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["CLOSE_IAP"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var transactionData = new IAPClosingData();
      transactionData.transactionId = transactionId;

      // Amazon is tested first because Amazon devices also satisfy IsAndroid; other platforms send
      // both flags false.
      if(this.IsAmazon())
      {
        transactionData.amazon = true;
        transactionData.android = false;
      }
      else if(this.IsAndroid())
      {
        transactionData.amazon = false;
        transactionData.android = true;
      }
      else
      {
        transactionData.amazon = false;
        transactionData.android = false;
      }

      string jsonBody = JsonConvert.SerializeObject(transactionData);

      // The server's response is ignored.
      handler.PostJson(jsonBody, (r) =>
      {
      });
    }

    public void LogError(ErrorLog log)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["LOG"];
      var handler = new RequestHandler(callUrl);
      // Error logging never throws for missing credentials: each header is added only when its
      // value is already known.
      if(this.deviceId != null) {
        handler.SetHeader("device-id", this.deviceId);
      }
      if(this.AccessToken != null) {
        handler.SetHeader("Authorization", "Bearer " + this.AccessToken);
      }

      string jsonBody = JsonConvert.SerializeObject(log);
      handler.PostJson(jsonBody, (r) =>
      {
      });
    }

    public void RecoverUser(string _deviceId, ProcessRecoveredUsersDelegte<TPublicData> recoveredUsersDelegte)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["RECOVER_USER"];
      var handler = new RequestHandler(callUrl);
      // Uses the device id passed in rather than the one stored by Login, and sends no token, so
      // recovery can run before login.
      handler.SetHeader("device-id", _deviceId);

      var data = new RecoveredUserData<TPublicData>(recoveredUsersDelegte);
      handler.PerformGet(data.ProcessResponse);
    }

    public void SpendHC(string item, int cost, int quantity, int last_transaction, HCTransactionDelegate transactionDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["SPEND_HC"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new HCTransactionData(transactionDelegate);
      // The spend is sent as a negative amount, for example cost 50 goes out as "cost": -50. This
      // overload also sends last_transaction; otherwise it matches the one below.
      cost = -1 * cost;
      var obj = new {
        item,
        quantity,
        last_transaction,
        cost
      };
      string jsonBody = JsonConvert.SerializeObject(obj);

      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void SpendHC(string item, int cost, int quantity, HCTransactionDelegate transactionDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["SPEND_HC"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new HCTransactionData(transactionDelegate);
      cost = -1 * cost;
      var obj = new {
        item,
        quantity,
        cost
      };
      string jsonBody = JsonConvert.SerializeObject(obj);

      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void AddHC(string source, int amount, int last_transaction, HCTransactionDelegate transactionDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["ADD_HC"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new HCTransactionData(transactionDelegate);

      // AddHC sends the amount unchanged, without the sign flip SpendHC applies.
      var obj = new {
        amount,
        last_transaction,
        source
      };
      string jsonBody = JsonConvert.SerializeObject(obj);

      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void AddHC(string source, int amount, HCTransactionDelegate transactionDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["ADD_HC"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new HCTransactionData(transactionDelegate);

      var obj = new {
        amount,
        source
      };
      string jsonBody = JsonConvert.SerializeObject(obj);

      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void InitialiseHCBalance(string source, int start_balance, HCTransactionDelegate transactionDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["INIT_HC"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new HCTransactionData(transactionDelegate);

      var obj = new {
        start_balance,
        source
      };
      string jsonBody = JsonConvert.SerializeObject(obj);

      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void CheckMailbox(ProcessMailboxDelegate mailboxDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["CHECK_MAILBOX"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new MailboxData(mailboxDelegate);
      handler.PerformGet(data.ProcessResponse);
    }

    public void MarkAsRead(int id, EmptyDataDelegate mailReadDelegate)
    {
      // For id 7 the text built here is { "platformTasks": { "mailItemRead": [{ "mail_item_id": 7
      // }]}}. It is posted to the SAVEUSER endpoint, not a mailbox endpoint.
      StringBuilder jsonBuilder = new StringBuilder("{ \"platformTasks\": { \"mailItemRead\": [{");
      jsonBuilder.AppendFormat(" \"mail_item_id\": {0} ", id.ToString());
      jsonBuilder.Append("}]}}");
      Debug.Log(jsonBuilder);

      string callUrl = this.urlBase + Constants.UrlEndpoints["SAVEUSER"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);
      handler.SetHeader("is-diff", "n");
      handler.SetHeader("save-seq", "0");

      var data = new EmptyData(mailReadDelegate);
      handler.PostJson(jsonBuilder.ToString(), data.ProcessResponse);
    }

    public void SubcribeToNewsletter(string email, string lang, SubscriptionDelegate subDelegate)
    {
      var subscription = new {
        email,
        lang
      };

      string jsonBody = JsonConvert.SerializeObject(subscription);
      string callUrl = this.urlBase + Constants.UrlEndpoints["SUBSCRIBE"];
      
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new SubscriptionData(subDelegate);
      handler.PostJson(jsonBody, data.ProcessResponse);
    }

    public void GetSession(SessionDelegate sessionDelegate)
    {
      string callUrl = this.urlBase + Constants.UrlEndpoints["SESSION"];
      var handler = new RequestHandler(callUrl);
      this.SetCredentials(handler);

      var data = new SessionData(sessionDelegate);
      handler.PerformGet(data.ProcessResponse);
    }

    public bool IsAndroid()
    {
      return Application.platform == RuntimePlatform.Android;
    }

    public bool IsAmazon()
    {
      // Non-Android platforms return false without touching the Java bridge. On Android,
      // android.os.Build.MANUFACTURER is read and compared exactly with "Amazon".
      if (IsAndroid())
      {
        AndroidJavaClass clas = new AndroidJavaClass("android.os.Build");
        string manufacturer = clas.GetStatic<string>("MANUFACTURER");
        return manufacturer == "Amazon";
      }
      return false;
    }

    /// <summary>
    /// Throws InvalidOperationException before any header is set if Login has not stored a device
    /// id or AccessToken is unset. Every protected call reaches this before sending, so in that
    /// case no request is made.
    /// </summary>
    private void SetCredentials(RequestHandler handler)
    {
      if(this.deviceId == null)
      {
        throw new System.InvalidOperationException("Attempt to perform API call without device id.");
      }
      if(this.AccessToken == null)
      {
        throw new System.InvalidOperationException("Attempt to perform protected API call without login credentials.");
      }
      handler.SetHeader("device-id", this.deviceId);
      handler.SetHeader("Authorization", "Bearer " + this.AccessToken);
    }
  }
}
