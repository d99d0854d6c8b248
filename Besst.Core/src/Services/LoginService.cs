/*
 * Provides the account-side services of the app: login and logout against a REST API, password
 * reset, registration, invite-code checks and the auditor list. It also persists the remembered
 * user and a queue of object-record logs through a unit-of-work repository. Login results are
 * pushed to Rx subjects, so UI code subscribes to the observables rather than polling. Each HTTP
 * call builds its own RestClient with ThrowOnAnyError and camel-case Newtonsoft JSON, and turns
 * any exception or non-OK reply into a default failure value. Object records are queued locally by
 * SaveObjectRecord and pushed later by SyncObjectRecord, which then drops the ones the server
 * accepted.
 */
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.DataAccess.Repositories;
using Besst.DataAccess.UnitOfWork;
using Besst.Helper;

namespace Besst.Core.Services;

/// <summary>
/// Holds session state (current user, login and connection flags) in memory for the service's
/// lifetime, so every consumer needs to share one instance to see the same state.
/// </summary>
public class LoginService : ILoginService
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly IUnitOfWorkFactory _unitOfWorkFactory;


    /// <summary>
    /// ReplaySubject(1) hands its latest value to each new subscriber, so late subscribers still
    /// get the state seeded in the constructor or the last login or logout.
    /// </summary>
    private readonly ISubject<LoginState> _loginState = new ReplaySubject<LoginState>(1);
    /// <summary>
    /// Plain Subject keeps no value, so the seed pushed in the constructor reaches no one;
    /// subscribers only see values emitted after they subscribe, such as those set by LoginAsync.
    /// </summary>
    private readonly ISubject<LoginCountType> _loginCountType = new Subject<LoginCountType>();
    private readonly ISubject<AuthInfoModel> _authInfoModel = new Subject<AuthInfoModel>();
    /// <summary>
    /// The three flags are replayed like the login state; each one changes only through its
    /// matching Set…Async method.
    /// </summary>
    private readonly ISubject<bool> _isClosed = new ReplaySubject<bool>(1);
    private readonly ISubject<bool> _isConnected = new ReplaySubject<bool>(1);
    private readonly ISubject<bool> _isIndependent = new ReplaySubject<bool>(1);


    /// <summary>
    /// Default messages copied into result objects when the server gives no usable reply; a
    /// server-side failure message replaces them in LoginAsync.
    /// </summary>
    private string _textLoginFailed = "Login failed";
    private string _textLoginSuccessfully = "Login successfully";
    private string _textLoginNetwork = "Abnormal Network. Please check your network connection and try again later.";
    private string _textEmailSentFailed = "Email sent failed";
    private string _textPasswordResetFailed = "Password reset failed";

    /// <summary>
    /// Seeds every subject so the replayed observables start with a defined value: state default,
    /// flags false and an empty auth model.
    /// </summary>
    public LoginService(ILogger logger, IUnitOfWorkFactory unitOfWorkFactory)
    {
        _logger = logger;
        _unitOfWorkFactory = unitOfWorkFactory;

        //defalut
        _loginState.OnNext(default);
        //It's default paid with continue use, 1 continue use，2 new app，0 Update payment, 
        _loginCountType.OnNext(Besst.Core.Services.Abstractions.Models.Enums.LoginCountType.ContinueUse);
        // Seeds an empty auth model; because this is a plain Subject, it is not delivered to later
        // subscribers.
        _authInfoModel.OnNext(new AuthInfoModel());
        _isClosed.OnNext(false);
        _isConnected.OnNext(false);
        _isIndependent.OnNext(false);


    }

    /// <summary>
    /// Subjects are exposed only as IObservable, so outside code can subscribe but cannot push
    /// values.
    /// </summary>
    public IObservable<LoginState> LoginState => _loginState;
    public IObservable<LoginCountType> LoginCountType => _loginCountType;
    public IObservable<AuthInfoModel> AuthInfoModel => _authInfoModel;

    public IObservable<bool> IsClosed => _isClosed;
    public IObservable<bool> IsConnected => _isConnected;
    public IObservable<bool> IsIndependent => _isIndependent;
    /// <summary>
    /// Starts as an empty UserInfo rather than null; it is replaced on a successful login and reset
    /// by LogoutAsync.
    /// </summary>
    public UserInfo CurrenUser { get; private set; } = new UserInfo();

    /// <summary>
    /// Posts the credentials as form parameters and succeeds only when the HTTP status is OK and
    /// the body's Code is 0; on success it pushes the auth model, switches the state to OnLine and
    /// sets the count type from Account_Type.
    /// </summary>
    public async Task<LoginResultModel> LoginAsync(string userName, string password)
    {
        // Starts as a failure, so any path that does not reach the success branch returns
        // IsSuccess false with the generic message.
        LoginResultModel loginResult = new LoginResultModel() { IsSuccess = false, Message = _textLoginFailed };

        try
        {
            // ThrowOnAnyError makes client-side failures surface as exceptions, which the catch
            // turns into the network message instead of the server's text.
            using var loginClient = new RestClient(new RestClientOptions(BesstService.BesstApi + "user/login")
            {
                ThrowOnAnyError = true,
                MaxTimeout = BesstService.Timeout
            }).UseNewtonsoftJson(new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            var loginRequest = new RestRequest();
            loginRequest.Method = Method.Post;
            // The userName argument is sent as the email field and later stored as
            // AuthInfoModel.Email.
            loginRequest.AddParameter("email", userName);
            loginRequest.AddParameter("password", password);

            var loginResponse = await loginClient.ExecuteAsync<UserLoginResponseModel>(loginRequest);
            // A null body or a status other than OK leaves the default failure result unchanged
            // without touching any state.
            if (loginResponse != null && loginResponse.Data != null &&
                loginResponse.StatusCode == HttpStatusCode.OK)
            {
                // Code 0 in the body marks success; any other code keeps IsSuccess false and
                // returns the server's own message.
                if (loginResponse.Data.Code == 0)
                {
                    UserData? userData = loginResponse.Data.Data;

                    // When the payload has no User, name and uid fall back to empty strings
                    // instead of null.
                    var name = userData?.User != null ? userData.User.Name : "";
                    var uid = userData?.User != null ? userData.User.UId : "";
                    // Pushed before the state changes to OnLine, so a subscriber that reacts to
                    // OnLine by reading the auth stream has already received the new model.
                    _authInfoModel.OnNext(new AuthInfoModel()
                    {
                        UserName = name,
                        Email = userName,
                        Name = name,
                        UId = uid,
                        Token = userData != null ? userData.Token : Guid.NewGuid().ToString(),
                        User = userData?.User
                    });
                    // OnLine is replayed to later subscribers until LogoutAsync replaces it with
                    // OffLine.
                    _loginState.OnNext(Besst.Core.Services.Abstractions.Models.Enums.LoginState.OnLine);

                    loginResult.IsSuccess = true;
                    loginResult.Message = _textLoginSuccessfully;
                    loginResult.Data = userData;
                    // Never left null: a missing User becomes a new empty UserInfo.
                    CurrenUser = userData?.User ?? new UserInfo();

                    //是否是继续使用   1 继续使用，2 新app，0 更新付费,
                    var accountTypes = userData?.Account_Type ?? new List<long>();
                    // An empty or missing Account_Type gives ContinueUse; a list containing 10
                    // gives Update even if other values are present, e.g. [3, 10] gives Update;
                    // any other non-empty list, such as [3], gives NewApp.
                    if (accountTypes.Count == 0)
                    {
                        this._loginCountType.OnNext(Besst.Core.Services.Abstractions.Models.Enums.LoginCountType.ContinueUse);
                    }
                    else if (accountTypes.Contains(10))
                    {
                        this._loginCountType.OnNext(Besst.Core.Services.Abstractions.Models.Enums.LoginCountType.Update);
                    }
                    else
                    {
                        this._loginCountType.OnNext(Besst.Core.Services.Abstractions.Models.Enums.LoginCountType.NewApp);
                    }
                }
                else
                {
                    loginResult.Message = loginResponse.Data.Message;
                }
            }
        }
        catch (Exception e)
        {
            // Any exception, including timeouts and errors raised by ThrowOnAnyError, reports the
            // network message and leaves the login state untouched.
            loginResult.Message = _textLoginNetwork;
        }

        return loginResult;
    }

    /// <summary>
    /// Resets only in-memory state (OffLine, empty auth model, empty user); nothing stored by
    /// SetUserToDB is removed.
    /// </summary>
    public Task LogoutAsync()
    {
        _loginState.OnNext(Besst.Core.Services.Abstractions.Models.Enums.LoginState.OffLine);
        _authInfoModel.OnNext(new AuthInfoModel());
        CurrenUser = new UserInfo();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Pushes the value even when it is unchanged, so subscribers see repeated values unless they
    /// filter them.
    /// </summary>
    public Task SetConnectionStatusAsync(bool isConnected)
    {
        _isConnected.OnNext(isConnected);

        return Task.CompletedTask;
    }

    public Task SetDialogAsync(bool isClosed)
    {
        _isClosed.OnNext(isClosed);

        return Task.CompletedTask;
    }

    public Task SetIsIndependentControlAsync(bool isIndependent)
    {
        _isIndependent.OnNext(isIndependent);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Reads the single stored user under the fixed key "User" and decrypts its password in place
    /// on the returned object; it returns null when nothing is stored or when any exception is
    /// logged.
    /// </summary>
    public Task<UserModel?> GetUserFormDB()
    {
        UserModel? userModel = null;
        try
        {
            using var uow = _unitOfWorkFactory.Create();

            var repository = uow.GetRepository<UserModel>();
            // Only one user record exists, because SetUserToDB always writes to this same key.
            userModel = repository.GetById("User");
            //密码解密
            if (userModel != null && !string.IsNullOrWhiteSpace(userModel.Password))
            {
                // Blank passwords are not decrypted, so an empty stored password comes back
                // unchanged.
                userModel.Password = EncryptHelper.Decrypt(userModel.Password, PasswordKey.PrivateKey);
            }
        }
        catch (Exception e)
        {
            _logger.LogError("【GetUserFormDB】Error：" + e.Message);
        }

        // Runs synchronously; the Task wrapper exists only to fit the async interface.
        return Task.FromResult(userModel);
    }

    /// <summary>
    /// Copies the given fields into a new model and upserts it under "User", replacing any earlier
    /// stored user; it returns the new object, or null if the write throws.
    /// </summary>
    public Task<UserModel?> SetUserToDB(UserModel model)
    {
        UserModel? user = null;
        try
        {
            using var uow = _unitOfWorkFactory.Create();
            var repository = uow.GetRepository<UserModel>();
            // Password is stored exactly as passed in, while GetUserFormDB decrypts what it reads,
            // so the stored value has to be in the form EncryptHelper.Decrypt accepts.
            UserModel userModel = new UserModel()
            {
                UserId = model.UserId,
                UserName = model.UserName,
                Password = model.Password,
                IsRemember = model.IsRemember,
                IsAgree = model.IsAgree,
                Token = model.Token,
                User = model.User
            };
            repository.Upsert("User", userModel);
            user = userModel;
        }
        catch (Exception e)
        {
            _logger.LogError("【SetUserToDB】Error：" + e.Message);
        }

        return Task.FromResult(user);
    }

    /// <summary>
    /// Asks the server to email a verification code; the result is the server's body on an OK
    /// reply, otherwise Code -1 with the default message.
    /// </summary>
    public async Task<InterfaceReturnResult> SendEmailGetVerificationCode(string email)
    {
        InterfaceReturnResult verificationCodeResult = new InterfaceReturnResult() { Code = -1, Message = _textEmailSentFailed };
        try
        {
            using var client = new RestClient(new RestClientOptions(BesstService.BesstApi + "common/email-verification-code-send")
            {
                ThrowOnAnyError = true,
                MaxTimeout = BesstService.Timeout
            }).UseNewtonsoftJson(new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            var request = new RestRequest();
            request.Method = Method.Post;
            request.AddParameter("client", 3);
            request.AddParameter("version", 1);
            request.AddParameter("email", email);
            request.AddParameter("token", BesstService.BesstToken);
            var response = await client.ExecuteAsync<InterfaceReturnResult>(request);
            if (response != null && response.Data != null &&
                response.StatusCode == HttpStatusCode.OK)
            {
                // The server's body replaces the default as a whole, so callers inspect its Code
                // instead of relying on the HTTP status.
                verificationCodeResult = response.Data;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, nameof(SendEmailGetVerificationCode));
        }

        return verificationCodeResult;
    }

    /// <summary>
    /// Submits the emailed code with the new password; it follows the same pattern, returning the
    /// server's body on OK and Code -1 otherwise.
    /// </summary>
    public async Task<InterfaceReturnResult> ResetCommit(string code, string email, string password)
    {
        InterfaceReturnResult resetResult = new InterfaceReturnResult() { Code = -1, Message = _textPasswordResetFailed };
        try
        {
            using var client = new RestClient(new RestClientOptions(BesstService.BesstApi + "user/password-reset")
            {
                ThrowOnAnyError = true,
                MaxTimeout = BesstService.Timeout
            }).UseNewtonsoftJson(new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            var request = new RestRequest();
            request.Method = Method.Post;
            request.AddParameter("code", code);
            request.AddParameter("email", email);
            request.AddParameter("password", password);
            var response = await client.ExecuteAsync<InterfaceReturnResult>(request);
            if (response != null && response.Data != null &&
                response.StatusCode == HttpStatusCode.OK)
            {
                resetResult = response.Data;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, nameof(ResetCommit));
        }

        return resetResult;
    }

    /// <summary>
    /// Appends one log entry to the single container stored under "ObjectRecordKey", creating the
    /// container when none exists; each entry gets a fresh Guid and IsSync false so
    /// SyncObjectRecord can pick it up.
    /// </summary>
    public Task<bool> SaveObjectRecord(ObjectRecordLog objectRecordLog)
    {
        bool isSuccess = false;
        try
        {
            using var uow = _unitOfWorkFactory.Create();
            var repository = uow.GetRepository<ObjectRecordModel>();

            // All pending logs share one stored document, so each save rewrites the whole list.
            ObjectRecordModel? objectRecordModel = repository.GetById("ObjectRecordKey");
            if (objectRecordModel == null)
            {
                objectRecordModel = new ObjectRecordModel();
                objectRecordModel.ObjectRecordInfos = new List<ObjectRecordInfoModel>();
            }

            var objectRecordInfos = objectRecordModel.ObjectRecordInfos;
            ObjectRecordInfoModel objectRecordInfoModel = new ObjectRecordInfoModel();
            objectRecordInfoModel.Guid = Guid.NewGuid();
            objectRecordInfoModel.IsSync = false;
            // Overwrites Time on the caller's object with the current Unix time in seconds.
            objectRecordLog.Time = ConvertDateTimeToLong();
            objectRecordInfoModel.ObjectRecordLog = objectRecordLog;
            objectRecordInfos.Add(objectRecordInfoModel);


            // Upsert covers both the first save, when the container did not exist, and later
            // saves.
            repository.Upsert("ObjectRecordKey", objectRecordModel);
            isSuccess = true;
        }
        catch (Exception e)
        {
            _logger.LogError(e, nameof(SaveObjectRecord));
        }

        return Task.FromResult(isSuccess);
    }

    /// <summary>
    /// Sends each unsynced log to the server one request at a time, marks those answered with Code
    /// 0, then removes the marked entries from the stored container. It returns true only if the
    /// whole pass finishes without an exception.
    /// </summary>
    public async Task<bool> SyncObjectRecord()
    {
        bool isSuccess = false;

        try
        {
            // Prefers the stored user's token and falls back to the service token when there is no
            // stored user or its token is blank.
            UserModel userModel = await GetUserFormDB();
            var token = userModel != null && !string.IsNullOrWhiteSpace(userModel.Token)
                ? userModel.Token
                : "";
            if (string.IsNullOrWhiteSpace(token))
            {
                token = BesstService.BesstToken;
            }

            using var uow = _unitOfWorkFactory.Create();
            var repository = uow.GetRepository<ObjectRecordModel>();
            ObjectRecordModel? objectRecordModel = repository.GetById("ObjectRecordKey");
            // Returns false when nothing has ever been queued.
            if (objectRecordModel == null)
            {
                return isSuccess;
            }

            var objectRecordInfos = objectRecordModel.ObjectRecordInfos;
            // Entries that failed on an earlier pass still have IsSync false and are sent again
            // here.
            var needSyncList = objectRecordInfos.Where(x => x.IsSync == false).ToList();
            for (int i = 0; i < needSyncList.Count; i++)
            {
                ObjectRecordInfoModel objectRecordInfoModel = needSyncList[i];
                var recordLog = objectRecordInfoModel.ObjectRecordLog;

                // A new client is created and disposed for each record inside the loop.
                using var syncClient = new RestClient(new RestClientOptions(BesstService.BesstApi + "object-record/save")
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout
                })
                    .UseNewtonsoftJson(new JsonSerializerSettings()
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });
                RestRequest syncRequest = new RestRequest();
                syncRequest.Method = Method.Post;
                syncRequest.AddParameter("token", token);
                syncRequest.AddParameter("data", recordLog.Data);
                syncRequest.AddParameter("sn", string.IsNullOrWhiteSpace(recordLog.SN) ? "" : recordLog.SN);
                syncRequest.AddParameter("time", recordLog.Time);
                // EDIT maps to type 1 and every other record type to 2.
                syncRequest.AddParameter("type", recordLog.Type == ObjectRecordType.EDIT ? 1 : 2);

                var syncResponse = await syncClient.ExecuteAsync<InterfaceReturnResult>(syncRequest);
                if (syncResponse != null && syncResponse.Data != null &&
                    syncResponse.StatusCode == HttpStatusCode.OK)
                {
                    var result = syncResponse.Data;
                    // A non-zero Code or a failed reply leaves the entry unsynced, so it stays
                    // stored for the next call.
                    if (result.Code == 0)
                    {
                        objectRecordInfoModel.IsSync = true;
                    }
                }
            }

            // Marked entries are matched by Guid against a freshly read container, so removal does
            // not depend on the list read before the loop.
            objectRecordModel = repository.GetById("ObjectRecordKey");
            var removeObjects = objectRecordModel.ObjectRecordInfos;
            // An exception anywhere in the loop skips this removal and the Update, so records
            // already accepted stay stored and are sent again on the next sync.
            var syncGuidList = objectRecordInfos.Where(x => x.IsSync == true).Select(x => x.Guid).ToList();
            removeObjects.RemoveAll(x => syncGuidList.Contains(x.Guid));

            // Update writes back the pruned list under the same key that SaveObjectRecord uses.
            repository.Update("ObjectRecordKey", objectRecordModel);

            isSuccess = true;
        }
        catch (Exception e)
        {
            _logger.LogError(e, nameof(SyncObjectRecord));
        }

        return isSuccess;
    }

    /// <summary>
    /// Returns whole seconds since 1970-01-01 UTC; Convert.ToInt64 rounds the fractional part to
    /// the nearest value, e.g. 90.4 seconds gives 90.
    /// </summary>
    private long ConvertDateTimeToLong()
    {
        var currentDate = DateTime.UtcNow;
        DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return Convert.ToInt64((currentDate - date).TotalSeconds);
    }

    /// <summary>
    /// 注册账户
    /// </summary>
    /// <param name="registerInfoInfo"></param>
    /// <returns></returns>
    public async Task<RegisterReturnResult> RegisterAccount(RegisterInfoInfo registerInfoInfo)
    {
        // Code -1 is set on both the outer result and its Data, so a failed call reads as a
        // failure whichever level the caller checks.
        var registerResult = new RegisterReturnResult()
        {
            Code = -1,
            Data = new RegisterData() { Code = -1 }
        };

        try
        {

            using var client = new RestClient(new RestClientOptions(BesstService.BesstApi + "orgAudit/save")
            {
                ThrowOnAnyError = true,
                MaxTimeout = BesstService.Timeout
            }).UseNewtonsoftJson(new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            var request = new RestRequest();
            request.Method = Method.Post;

            // Fixed values for id, url and type are sent with every registration; only the fields
            // below come from the input.
            request.AddParameter("id", 0, ParameterType.GetOrPost);//默认0
            request.AddParameter("url", "", ParameterType.GetOrPost);//默认""
            // Null or whitespace inputs are sent as empty strings rather than omitted.
            request.AddParameter("name", string.IsNullOrWhiteSpace(registerInfoInfo.Name) ? "" : registerInfoInfo.Name, ParameterType.GetOrPost);//名称 必传
            request.AddParameter("type", 2, ParameterType.GetOrPost);//默认认证企业类型为2  必传

            request.AddParameter("country", string.IsNullOrWhiteSpace(registerInfoInfo.Country) ? "" : registerInfoInfo.Country, ParameterType.GetOrPost);//默认""
            request.AddParameter("address", string.IsNullOrWhiteSpace(registerInfoInfo.Address) ? "" : registerInfoInfo.Address, ParameterType.GetOrPost);//默认""
            request.AddParameter("postcode", string.IsNullOrWhiteSpace(registerInfoInfo.Postcode) ? "" : registerInfoInfo.Postcode, ParameterType.GetOrPost);//默认""
            request.AddParameter("email", string.IsNullOrWhiteSpace(registerInfoInfo.Email) ? "" : registerInfoInfo.Email, ParameterType.GetOrPost);//默认""
            request.AddParameter("phone", string.IsNullOrWhiteSpace(registerInfoInfo.Phone) ? "" : registerInfoInfo.Phone, ParameterType.GetOrPost);//默认""
            request.AddParameter("website", string.IsNullOrWhiteSpace(registerInfoInfo.Website) ? "" : registerInfoInfo.Website, ParameterType.GetOrPost);//默认""
            request.AddParameter("applicant", "service@vendor.example", ParameterType.GetOrPost);//默认邮箱
            request.AddParameter("reviewer", "service@vendor.example", ParameterType.GetOrPost);//默认邮箱
            // The same Describe text is sent under both the snake-case and the camel-case
            // parameter names.
            request.AddParameter("specific_information", string.IsNullOrWhiteSpace(registerInfoInfo.Describe) ? "" : registerInfoInfo.Describe, ParameterType.GetOrPost);
            request.AddParameter("specificInformation", string.IsNullOrWhiteSpace(registerInfoInfo.Describe) ? "" : registerInfoInfo.Describe, ParameterType.GetOrPost);
            request.AddParameter("country_status", registerInfoInfo.CountryStatus, ParameterType.GetOrPost);
            request.AddParameter("token", BesstService.BesstToken, ParameterType.GetOrPost);

            // InviteCode is passed through as given, without the blank-to-empty normalization used
            // for the other fields.
            request.AddParameter("invite_code",registerInfoInfo.InviteCode,ParameterType.GetOrPost);

            var response = await client.ExecuteAsync<RegisterReturnResult>(request);
            if (response != null && response.Data != null &&
                response.StatusCode == HttpStatusCode.OK)
            {
                // The server's body replaces the default result as a whole.
                registerResult = response.Data;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(RegisterAccount));
        }


        return registerResult;
    }

    /// <summary>
    /// 检查邀请码
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public async Task<InviteReturnResult> CheckInviteCode(string code)
    {
        // Code -1 marks a failed or unreadable check; otherwise the server's body is returned as
        // is.
        var inviteReturn = new InviteReturnResult() { Code = -1 };

        try
        {
            using var client = new RestClient(new RestClientOptions(BesstService.BesstApi + "invite/detail")
            {
                ThrowOnAnyError = true,
                MaxTimeout = BesstService.Timeout
            }).UseNewtonsoftJson(new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            var request = new RestRequest();
            request.Method = Method.Post;
            request.AddParameter("code", code);
            request.AddParameter("token", BesstService.BesstToken);

            var response = await client.ExecuteAsync<InviteReturnResult>(request);
            if (response != null && response.Data != null &&
                response.StatusCode == HttpStatusCode.OK)
            {
                inviteReturn = response.Data;

            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(CheckInviteCode));
        }


        return inviteReturn;
    }

    /// <summary>
    /// 获取审核员名称列表
    /// </summary>
    /// <returns></returns>
    public async Task<List<AuditorModel>> GetAuditorList()
    {
        // Starts empty, so callers get an empty list and never null on failure or when the payload
        // has no Data or List.
        List<AuditorModel> auditorModels = new List<AuditorModel>();

        try
        {
            using var client = new RestClient(new RestClientOptions(BesstService.BesstApi + "orgAudit/selectAll")
            {
                ThrowOnAnyError = true,
                MaxTimeout = BesstService.Timeout
            }).UseNewtonsoftJson(new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            var request = new RestRequest();
            // This call uses GET, so RestSharp sends the GetOrPost parameters in the query string
            // instead of a form body.
            request.Method = Method.Get;

            request.AddParameter("account_type", 3, ParameterType.GetOrPost);//绑定用户类型
            request.AddParameter("token", BesstService.BesstToken, ParameterType.GetOrPost);

            var response = await client.ExecuteAsync<AuditorRetrunResult>(request);
            if (response != null && response.Data != null &&
                response.StatusCode == HttpStatusCode.OK)
            {
                AuditorRetrunResult auditorRetrunResult = response.Data;
                // Both Data and its List have to be present; otherwise the empty default list is
                // kept.
                if (auditorRetrunResult.Data != null && auditorRetrunResult.Data.List != null)
                {
                    auditorModels = auditorRetrunResult.Data.List;
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(GetAuditorList));
        }


        // Any exception is logged and the empty list is returned, so callers cannot tell a failure
        // from an empty auditor list.
        return auditorModels;
    }


}
