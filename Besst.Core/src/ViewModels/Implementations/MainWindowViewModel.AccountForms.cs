/*
 * Holds the account-form part of the main window view model: reactive properties and commands for
 * login, password reset and registration, plus two regex checks for email addresses and 8–16
 * character alphanumeric strings. Sync_Tick restarts the sync timer and then awaits a diagnosis
 * report sync followed by a session object record sync. Language_SelectionChanged compares the
 * picked language with the saved or current one and builds a restart notice in the picked
 * language.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Net.Http;
using System.Windows.Input;
using Besst.Core.ViewModels.Interfaces;
using Besst.Core.Services.Abstractions;
using Newtonsoft.Json;
using ReactiveUI.SourceGenerators;
using Avalonia.Threading;
using Avalonia.Controls;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core;
using System.Reactive;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Helpers;
using Besst.Core.Services.Abstractions.Models.Users;
using System.Text.RegularExpressions;
using System.Timers;
using NetSparkleUpdater;
using Besst.Core.Services.Abstractions.Models.State;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using System.Net.Http.Headers;

namespace Besst.Core.ViewModels.Implementations
{
    public partial class MainWindowViewModel : ReactiveValidationObject, IMainWindowViewModel, IActivatableViewModel
    {
        /// <summary>
        /// The Reactive attribute makes the source generator add change notifications, so bound
        /// views update when this is set.
        /// </summary>
        [Reactive] public partial WindowState CustomWindowState { get; set; }

        public ReactiveCommand<string, Unit> ShowUserLoginCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ResetCommitCommand { get; set; }
        public ICommand GetVerificationCodeCommand { get; set; }
        public ICommand CountDownCommand { get; set; } 

        [Reactive] public partial ResetPasswordInfo ResetPasswordInfo { get; set; }

        public int ResetType { get; set; }

        public ValidationContext ValidationContext { get; }

        public DispatcherTimer Timer { get; set; }

        public bool IsEmail(string email)
        {
            bool isEmail = false;
            try
            {
                isEmail = Regex.IsMatch(email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
                return isEmail;
            }
            catch (Exception)
            {

            }
            // A null input makes Regex.IsMatch throw ArgumentNullException, which is caught, so
            // the result is false.
            return isEmail;
        }

        /// <summary>
        /// Only 8 to 16 ASCII letters or digits pass: "abc12345" passes, while "abc1234" (7
        /// characters) or anything with a symbol fails; null is not caught here and throws.
        /// </summary>
        public bool IsNumAndEnCh(string input)
        {
            Regex regex = new Regex("^[A-Za-z0-9]{8,16}$");
            return regex.IsMatch(input);
        }

        [Reactive] public partial List<CountryData> CountryDatas { get; set; }

        [Reactive] public partial List<AuditorModel> AuditorModels { get; set; }
        /// <summary>
        /// 注册用户信息实体
        /// </summary>
        [Reactive]
        public partial RegisterInfoInfo RegisterInfoInfo { get; set; }

        /// <summary>
        /// The handler is async void, so any exception must be caught here or it would escape to
        /// the dispatcher.
        /// </summary>
        private async void Sync_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping and starting again restarts the interval from this tick.
                _syncTimer.Stop();
                _syncTimer.Start();
                await _systemDiagnosisService.SyncReport();
                // Runs only after the report sync finishes; if that call throws, this one is
                // skipped.
                await _appSession.SyncObjectRecord();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 语言改变后，需要重启。所有页面的弹框TIP提示不同
        /// </summary>
        /// <param name="selectItem"></param>
        public LanguageTip Language_SelectionChanged(LanguageModel selectItem)
        {
            LanguageTip languageTip = new LanguageTip() { IsVisible = false, Text = "" };
            try
            {
                languageTip.IsVisible = true;
                LanguageStateModel savedLanguage = _localizationService.GetSavedLanguage();
                LanguageModel languageModel = _languageManager.CurrentLanguage;

                // A saved choice wins over the active language, so re-picking the saved code asks
                // for no restart.
                string code = (savedLanguage == null) ? languageModel.Code : savedLanguage.Code;
                if (selectItem.Code == code)
                {
                    // Null means no notice is needed, which differs from a hidden tip.
                    return null;
                }
                if (selectItem.Code == "zh")
                {
                    languageTip.Text = "(重启后生效)";
                }
                else if (selectItem.Code == "cs")
                {
                    languageTip.Text = "(Restart funguje)";
                }
                else if (selectItem.Code == "de")
                {
                    languageTip.Text = "(Neustart wirkt)";
                }
                else if (selectItem.Code == "it")
                {
                    languageTip.Text = "(Il riavvio ha effetto)";
                }
                else if (selectItem.Code == "nl")
                {
                    languageTip.Text = "(Van kracht herstarten)";
                }
                else if (selectItem.Code == "en")
                {
                    languageTip.Text = "(Take effect after restart)";
                }
                else if (selectItem.Code == "fr")
                {
                    languageTip.Text = "(Redémarrer pour prendre effet)";
                }
            }
            catch (Exception)
            { }
            // A code not listed above gives a visible tip with empty text.
            return languageTip;
        }
    }
}
