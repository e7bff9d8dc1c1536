// Stand-in for the PlayFab client SDK (PlayFab, PlayFab.ClientModels): an in-process server that keeps its accounts,
// user data and shared groups while the program runs. Not PlayFab. Every answer comes on the next frame (Host.Later).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }

    public enum PlayFabErrorCode
    {
        ServiceUnavailable,
        InvalidUsernameOrPassword,
        UsernameNotAvailable,
        EmailAddressNotAvailable,
        NotAuthenticated,
        AccountNotFound
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }

    // Host-facing switch, not a PlayFab member: the host takes the service down or starts it afresh.
    public static class PlayFabStandIn
    {
        // While true, every call answers ServiceUnavailable (checked when the call is made).
        public static bool ServiceUnavailable;

        public static void Reset()
        {
            PlayFabClientAPI.Reset();
            ServiceUnavailable = false;
        }
    }

    public static class PlayFabClientAPI
    {
        class Account
        {
            public string PlayFabId, Username, Email, Password;
            public readonly Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        }

        class SharedGroup
        {
            public readonly Dictionary<string, List<string>> Lists = new Dictionary<string, List<string>>();
            public readonly List<string> Members = new List<string>();
            public DateTime Modified = DateTime.UtcNow;
        }

        class Refusal : Exception
        {
            public readonly PlayFabErrorCode Code;

            public Refusal(PlayFabErrorCode code, string message) : base(message)
            {
                Code = code;
            }
        }

        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static readonly Dictionary<string, string> customIds = new Dictionary<string, string>();
        static readonly Dictionary<string, SharedGroup> groups = new Dictionary<string, SharedGroup>();
        static readonly Dictionary<string, string> joinKeys = new Dictionary<string, string>();
        static readonly Random random = new Random();
        static Account current;

        internal static void Reset()
        {
            accounts.Clear();
            customIds.Clear();
            groups.Clear();
            joinKeys.Clear();
            current = null;
        }

        public static bool IsClientLoggedIn() => current != null;

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(false, caller =>
            {
                // Only duplicate usernames and emails are refused; PlayFab's service also checks
                // the email's form and the password's length, answering with errors such as
                // InvalidEmailAddress or InvalidPassword.
                if (accounts.Values.Any(a => a.Username == request.Username))
                    throw new Refusal(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
                if (accounts.Values.Any(a => a.Email == request.Email))
                    throw new Refusal(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
                var account = new Account { PlayFabId = NewId(), Username = request.Username, Email = request.Email, Password = request.Password };
                accounts.Add(account.PlayFabId, account);
                current = account;
                return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId, Username = account.Username };
            }, resultCallback, errorCallback);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(false, caller =>
            {
                var account = accounts.Values.FirstOrDefault(a => a.Username == request.Username);
                if (account == null || account.Password != request.Password)
                    throw new Refusal(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
                return LogIn(account, request.InfoRequestParameters);
            }, resultCallback, errorCallback);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(false, caller =>
            {
                if (!customIds.TryGetValue(request.CustomId, out string playFabId))
                    throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
                return LogIn(accounts[playFabId], null);
            }, resultCallback, errorCallback);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(true, caller =>
            {
                // ForceLink is ignored, and a custom ID already linked to another account is moved
                // to the caller; PlayFab refuses such a link unless ForceLink is true.
                customIds[request.CustomId] = caller.PlayFabId;
                return new LinkCustomIDResult();
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(true, caller =>
            {
                foreach (var pair in request.Data)
                    caller.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = DateTime.UtcNow };
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(true, caller =>
            {
                // request.PlayFabId is ignored and the caller's own data is returned, while
                // PlayFab reads the named player's data. Keys must be a list here, while PlayFab
                // returns every key when Keys is null.
                var data = caller.Data.Where(pair => request.Keys.Contains(pair.Key)).ToDictionary(
                    pair => pair.Key, pair => new UserDataRecord { Value = pair.Value.Value, LastUpdated = pair.Value.LastUpdated });
                return new GetUserDataResult { Data = data };
            }, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(true, caller =>
            {
                var p = (Dictionary<string, string>)request.FunctionParameter;
                var logs = new List<LogStatement>();
                object answer;
                switch (request.FunctionName)
                {
                    case "addListEntry": answer = AddListEntry(caller, p, logs); break;
                    case "checkIfSharedGroupDataIsModified": answer = CheckModified(p, logs); break;
                    case "createJoinKey": answer = CreateJoinKey(caller, p, logs); break;
                    case "addPlayerWithJoinKey": answer = AddPlayerWithJoinKey(caller, p, logs); break;
                    default: answer = null; break;
                }
                // Only four function names are known; any other gives a null FunctionResult and no
                // error, while PlayFab reports a missing function as an error in the result.
                // FunctionResult here is a JSON string rather than the parsed JSON object the SDK
                // hands back.
                return new ExecuteCloudScriptResult { FunctionResult = answer == null ? null : JsonConvert.SerializeObject(answer), Logs = logs };
            }, resultCallback, errorCallback);
        }

        // The call is checked now (service, login); the work and the answer happen on the next frame.
        static void Answer<T>(bool needsLogin, Func<Account, T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            bool unavailable = PlayFabStandIn.ServiceUnavailable;
            var caller = current;
            UnityEngine.Host.Later(() =>
            {
                T result;
                try
                {
                    if (unavailable) throw new Refusal(PlayFabErrorCode.ServiceUnavailable, "Service unavailable");
                    if (needsLogin && caller == null) throw new Refusal(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    result = work(caller);
                }
                catch (Refusal refusal)
                {
                    errorCallback?.Invoke(new PlayFabError { Error = refusal.Code, ErrorMessage = refusal.Message });
                    return;
                }
                resultCallback?.Invoke(result);
            });
        }

        static LoginResult LogIn(Account account, GetPlayerCombinedInfoRequestParams info)
        {
            current = account;
            // No session ticket or other login data is returned; only the PlayFab ID and, when
            // asked for, the username are filled in.
            var result = new LoginResult { PlayFabId = account.PlayFabId };
            if (info != null && info.GetUserAccountInfo)
            {
                var accountInfo = new UserAccountInfo { Username = account.Username };
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload { AccountInfo = accountInfo };
            }
            return result;
        }

        static object AddListEntry(Account caller, Dictionary<string, string> p, List<LogStatement> logs)
        {
            string id = p["sharedGroupId"], entry = p["entry"];
            var dataGroups = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(p["dataGroups"]);
            bool allowDuplicates = p["allowDuplicates"] == "True";
            var group = Group(id, caller);
            foreach (string property in dataGroups.Values.SelectMany(g => g.Keys))
            {
                if (!group.Lists.TryGetValue(property, out var list)) group.Lists[property] = list = new List<string>();
                if (!allowDuplicates && list.Contains(entry))
                {
                    Log(logs, $"'{entry}' is already in {property} of {id}");
                    continue;
                }
                list.Add(entry);
                group.Modified = DateTime.UtcNow;
                Log(logs, $"Added '{entry}' to {property} of {id} (device {p["dvid"]})");
            }
            return Success(group);
        }

        static object CheckModified(Dictionary<string, string> p, List<LogStatement> logs)
        {
            string id = p["sharedGroupId"];
            if (!groups.TryGetValue(id, out var group)) return Error(logs, $"No shared group {id}");
            Log(logs, $"Shared group {id} modified {group.Modified:o}");
            return Success(group);
        }

        static object CreateJoinKey(Account caller, Dictionary<string, string> p, List<LogStatement> logs)
        {
            string id = p["sharedGroupId"];
            Group(id, caller);
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string key;
            do key = new string(Enumerable.Range(0, 6).Select(i => chars[random.Next(chars.Length)]).ToArray());
            while (joinKeys.ContainsKey(key));
            joinKeys[key] = id;
            Log(logs, $"Made join key {key} for shared group {id}");
            return new Dictionary<string, string> { { "joinKey", key }, { "sharedGroupId", id } };
        }

        static object AddPlayerWithJoinKey(Account caller, Dictionary<string, string> p, List<LogStatement> logs)
        {
            string key = p["joinKey"];
            if (!joinKeys.TryGetValue(key, out string id)) return Error(logs, $"No shared group for join key {key}");
            var group = groups[id];
            if (!group.Members.Contains(caller.PlayFabId)) group.Members.Add(caller.PlayFabId);
            Log(logs, $"Added player {caller.PlayFabId} to shared group {id}");
            return new Dictionary<string, string> { { "result", "SUCCESS" }, { "sharedGroupId", id } };
        }

        static SharedGroup Group(string id, Account caller)
        {
            if (!groups.TryGetValue(id, out var group))
            {
                groups[id] = group = new SharedGroup();
                group.Members.Add(caller.PlayFabId);
            }
            return group;
        }

        static Dictionary<string, string> Success(SharedGroup group) =>
            new Dictionary<string, string> { { "result", "SUCCESS" }, { "modified", group.Modified.ToString("o") } };

        static Dictionary<string, string> Error(List<LogStatement> logs, string message)
        {
            Log(logs, message);
            return new Dictionary<string, string> { { "result", "ERROR" }, { "errorMessage", message } };
        }

        static void Log(List<LogStatement> logs, string message) => logs.Add(new LogStatement { Level = "Info", Message = message });

        static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
    }
}

namespace PlayFab.ClientModels
{
    public class RegisterPlayFabUserRequest
    {
        public string TitleId, Email, Username, DisplayName, Password;
    }

    public class RegisterPlayFabUserResult
    {
        public string PlayFabId, Username;
    }

    public class LoginWithPlayFabRequest
    {
        public string TitleId, Username, Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
    }

    public class UserAccountInfo
    {
        public string Username;
    }

    public class LoginWithCustomIDRequest
    {
        public string TitleId, CustomId;
    }

    public class LinkCustomIDRequest
    {
        public string CustomId;
        public bool ForceLink;
    }

    public class LinkCustomIDResult
    {
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ExecuteCloudScriptResult
    {
        public object FunctionResult;
        public List<LogStatement> Logs;
    }

    public class LogStatement
    {
        public string Level, Message;
    }
}
