/*
 * Runs the app's update check and download flow on NetSparkle, and loads the auditor list for the
 * registration form. CreateSparkleUpdater builds the updater and attaches the download and
 * detection events. CheckAppUpdate then points the updater at an appcast query built from the OS,
 * the signed-in user and the current version, and fills NeedUpdate, UpdateVersion and UpdateInfo
 * from the first returned item. The download events drive the progress dialog through the
 * UpdateProcess properties, sharing lastAppCastItem, updateCastItem and
 * IsAlreadyShowUpdateProcess. Failures close the open dialog and open an ErrorDialog with a
 * localized message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia.Threading;
using Besst.Avalonia.Interfaces;
using Besst.Core.Converters;
using Besst.Core.DataAccess.Models;
using Besst.Core.ViewModels.Interfaces;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using Besst.Core.ViewModels.Interfaces.Settings;
using Besst.Events;
using DynamicData;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.SignatureVerifiers;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Helpers;
using ReactiveUI.Validation.Extensions;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Users;
using Splat;

namespace Besst.Core.ViewModels.Implementations
{
    public partial class MainWindowViewModel : ReactiveValidationObject, IMainWindowViewModel
    {
        #region 初始化
        /// <summary>
        /// 获取初审人员，复核员
        /// 如果本地已经有缓存，使用本地的，否则下载远程，并缓存到本地
        /// </summary>
        public void GetAuditorList()
        {
            // The work runs on the UI thread, where the form's bindings read the collection.
            Dispatcher.UIThread.InvokeAsync(async () =>
            {
                // The remote list is fetched only when AuditorModels is null or empty, so an empty
                // remote result is requested again on the next call.
                if (AuditorModels == null || AuditorModels.Count == 0)
                {
                    AuditorModels = await _appSession.GetAuditorList();
                }
                // A new ObservableCollection is built from the cached list on each call, so the
                // form gets its own collection rather than the cached instance.
                RegisterInfoInfo.AuditorModels = new ObservableCollection<AuditorModel>(AuditorModels);
            });
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lets DownloadFinished skip opening the progress dialog when DownloadStarted already
        /// opened it; this code only ever sets it to true.
        /// </summary>
        private bool IsAlreadyShowUpdateProcess { get; set; }
        /// <summary>
        /// 创建软件更新
        /// </summary>
        private void CreateSparkleUpdater()
        {
            // The Ed25519 checker runs in Strict mode with the public key from BesstInfo.
            // UIFactory is null, so NetSparkle shows no windows of its own and the events attached
            // below drive this view model's dialogs instead. The relaunch prefix and executable
            // name form the macOS shell command that restarts the app after install.
            _sparkle = new SparkleUpdater("", new Ed25519Checker(SecurityMode.Strict, BesstInfo.BesstUpdatePubKey, "NetSparkle_Ed25519.pub", false, 26214400)) // add path to pub key here for NetSparkle to verify signatures!
            {
                UIFactory = null,
                ShowsUIOnMainThread = true,
                LogWriter = new BesstUpdaterLogger(_logger),
                RelaunchAfterUpdate = true,
                RelaunchAfterUpdateCommandPrefix = "xattr -dr BesstPro.app; open -n ",
                RestartExecutableName = "BesstPro.app",
                SecurityProtocolType = SecurityProtocolType.Tls12,
            };
            // The download events feed the progress and error dialogs, CloseApplication exits the
            // app, and UpdateDetected only raises NeedUpdate.
            _sparkle.DownloadStarted += UpdateOnDownloadStarted;
            _sparkle.DownloadCanceled += UpdateOnDownloadCanceled;
            _sparkle.DownloadFinished += UpdateOnDownloadFinished;
            _sparkle.DownloadHadError += UpdateOnDownloadHadError;
            _sparkle.DownloadMadeProgress += UpdateOnDownloadMadeProgress;
            _sparkle.DownloadedFileIsCorrupt += UpdateOnDownloadedFileIsCorrupt;
            _sparkle.DownloadedFileThrewWhileCheckingSignature += UpdateOnDownloadedFileThrewWhileCheckingSignature;
            _sparkle.CloseApplication += UpdateOnCloseApplication;
            _sparkle.UpdateDetected += OnUpdateDetected;

        }
        /// <summary>
        /// 软件更新
        /// </summary>
        /// <returns></returns>
        private async Task CheckAppUpdate()
        {
            // Cleared first, so a failed check, a thrown exception or a skipped update leaves no
            // stale update flag.
            NeedUpdate = false;
            try
            {
                var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);      //是否windows系统

                // Offline sessions query with an empty user name. The name is URL-encoded so
                // spaces or ampersands cannot break the query: user "a b" on macOS at version 1.2
                // gives os=mac&username=a+b&version=1.2.
                string name = LoginState == LoginState.OnLine ? UserName : "";
                string checkUrl = "http://upgrade-server.example:9899/" +
                                  $"upgrade/xml?os={(isWindows ? "win" : "mac")}&username={WebUtility.UrlEncode(name)}&version={BesstInfo.Version}";
                _logger.LogInformation("check upgrade with: " + checkUrl);
                _sparkle.AppCastUrl = checkUrl;

                // The quiet check shows no NetSparkle UI, and only the first listed update is
                // kept; a null Updates list leaves lastAppCastItem null.
                UpdateInfo updateInfo = await _sparkle.CheckForUpdatesQuietly(true);
                lastAppCastItem = updateInfo.Updates?.FirstOrDefault();
                if (lastAppCastItem != null)
                {
                    // Relative download links from the appcast are made absolute with the same
                    // server base as the appcast URL. Links already starting with "http", https
                    // included, are kept as they are.
                    if (!lastAppCastItem.DownloadLink.StartsWith("http"))
                    {
                        lastAppCastItem.DownloadLink = "http://upgrade-server.example:9899/" + lastAppCastItem.DownloadLink;
                    }
                }
                // UserSkipped and unknown statuses keep the texts from the previous check, while
                // NeedUpdate stays false from the reset above.
                switch (updateInfo.Status)
                {
                    case UpdateStatus.UpdateAvailable:

                        if (lastAppCastItem != null)
                        {
                            NeedUpdate = true;
                            // Non-critical updates get a leading "*"; critical ones get an empty
                            // marker, so their text starts with a space. A non-critical item
                            // titled 2.1 gives "* 2.1  " followed by the date as year month day
                            // and a 12-hour time, because the format uses hh.
                            UpdateVersion = $"{(lastAppCastItem.IsCriticalUpdate ? "" : "*")} {lastAppCastItem.Title}  {lastAppCastItem.PublicationDate:yyyy MM dd hh:mm:ss}";
                            UpdateInfo = lastAppCastItem.Description;
                        }
                        else
                        {
                            NeedUpdate = false;
                            UpdateVersion = "";
                            UpdateInfo = "";
                        }

                        break;
                    case UpdateStatus.UpdateNotAvailable:
                        NeedUpdate = false;
                        UpdateVersion = "";
                        UpdateInfo = "";
                        break;
                    case UpdateStatus.UserSkipped:
                        break;
                    case UpdateStatus.CouldNotDetermine:
                        _logger.LogWarning("check update failed");
                        NeedUpdate = false;
                        UpdateVersion = "";
                        UpdateInfo = "";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception, a null _sparkle or a failed request included, is logged and
                // swallowed, so NeedUpdate stays false.
                _logger.LogError(e, "CheckAppUpdate error");
            }

        }


        /// <summary>
        /// Closing first replaces the dialog currently showing with the error dialog. This handler
        /// appends UpdateVersion, the text built by CheckAppUpdate, where the corrupt-file handler
        /// appends the item title.
        /// </summary>
        private async void UpdateOnDownloadedFileThrewWhileCheckingSignature(AppCastItem item, string path)
        {
            _logger.LogError($"Download Software Update Error: UpdateOnDownloadedFileThrewWhileCheckingSignature");

            string message = _resource.GetString("DownloadedFileIsCorrupt") + " " + UpdateVersion;
            await OnCloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            await OnOpenDialog(this,
                new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                {
                    Identity = "ErrorDialog",
                    Message = message,
                    IsNeedClose = true
                }));
        }
        private async void UpdateOnDownloadedFileIsCorrupt(AppCastItem item, string path)
        {
            _logger.LogError($"Download Software Update Error: UpdateOnDownloadedFileIsCorrupt");
            string message = _resource.GetString("DownloadedFileIsCorrupt") + " " + item.Title;
            await OnCloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            await OnOpenDialog(this,
                new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                {
                    Identity = "ErrorDialog",
                    Message = message,
                    IsNeedClose = true
                }));
        }
        private void UpdateOnDownloadMadeProgress(object sender, AppCastItem item, ItemDownloadProgressEventArgs args)
        {
            UpdateDownloadProgress(args.BytesReceived, args.TotalBytesToReceive, args.ProgressPercentage);
        }
        private async void UpdateOnDownloadHadError(AppCastItem item, string path, Exception exception)
        {

            // Errors whose message contains "invalid signature" return without logging or a
            // dialog. The match is case-sensitive and looks only at the message text.
            if (exception.Message.Contains("invalid signature"))
            {
                return;
            }
            _logger.LogError(exception, "Download Software Update Error");
            string message = _resource.GetString("DownloadUpdateError") + " \n" + item.Title;
            await OnCloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            await OnOpenDialog(this,
                new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                {
                    Identity = "ErrorDialog",
                    Message = message,
                    IsNeedClose = true
                }));
        }
        /// <summary>
        /// When the start event has already opened the progress dialog, only the finished text and
        /// flag change. Otherwise the dialog opens here directly at 100%.
        /// </summary>
        private async void UpdateOnDownloadFinished(AppCastItem item, string path)
        {
            UpdateProcessText = _resource.GetString("DownloadFinished") ?? "";
            IsUpdateDownloadFinished = true;
            if (!IsAlreadyShowUpdateProcess)
            {
                updateCastItem = item;
                // lastAppCastItem can be null, for example after a check that threw, and then the
                // date part of the text is empty.
                UpdateProcessVersion = $"{_resource.GetString("Downloading")} {item.Version} {lastAppCastItem?.PublicationDate:yyyy-MM-dd}";
                UpdateProcessIndeterminate = false;
                UpdateProcessValue = 100;
                IsAlreadyShowUpdateProcess = true;
                await OnOpenDialog(this,
                    new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                    {
                        Identity = "InUpdateProgress",
                        Model = nameof(ParameterSetting),
                    }));
            }
        }
        private async void UpdateOnDownloadCanceled(AppCastItem item, string path)
        {
            await CancelUpdateProcess();
        }
        /// <summary>
        /// The bar stays indeterminate until the first progress event reports a percentage.
        /// </summary>
        private async void UpdateOnDownloadStarted(AppCastItem item, string path)
        {
            updateCastItem = item;
            UpdateProcessVersion = $"{_resource.GetString("Downloading")} {item.Version} {lastAppCastItem?.PublicationDate:yyyy-MM-dd}";
            UpdateProcessText = "";
            UpdateProcessIndeterminate = true;
            UpdateProcessValue = 0;
            IsAlreadyShowUpdateProcess = true;
            await OnOpenDialog(this,
                new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                {
                    Identity = "InUpdateProgress",
                    Model = nameof(ParameterSetting),
                }));


        }
        /// <summary>
        /// Any progress report makes the bar determinate. Reporting 5242880 of 10485760 bytes at 50
        /// sets the value to 50 and the text to both byte counts, formatted by NetSparkle's
        /// Utilities and joined by " / ".
        /// </summary>
        public void UpdateDownloadProgress(long bytesReceived, long totalBytesToReceive, int percentage)
        {
            UpdateProcessIndeterminate = false;
            UpdateProcessValue = percentage;
            UpdateProcessText = Utilities.ConvertNumBytesToUserReadableString(bytesReceived) + " / " + Utilities.ConvertNumBytesToUserReadableString(totalBytesToReceive);
        }
        /// <summary>
        /// Raised when the updater asks the application to exit; the exit itself is left to
        /// IApplicationCloser.
        /// </summary>
        private void UpdateOnCloseApplication()
        {
            _applicationCloser.CloseApp();
        }

        /// <summary>
        /// 软件更新 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdateDetected(object sender, UpdateDetectedEventArgs e)
        {
            // Only sets the flag; the version and description texts come from CheckAppUpdate.
            NeedUpdate = true;
        }

        #endregion

    }
}
