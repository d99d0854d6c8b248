/*
 * Code-behind for the main window. The window opens maximized, and on activation it registers the
 * view model's dialog interactions, so requests are shown through the DialogHost named
 * MainDialogHost and their results are returned. InitializeComponent fills the control fields in
 * the constructor, before activation code uses them. Login-form handlers send language choice,
 * precaution agreement, remember-password and window state to the view model, and edits to the
 * user name restore or clear the remembered password.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

using DialogHost;

using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.ViewModels.Interfaces;
using Besst.Desktop.Views.Dialogs;
using Velrivel.Desktop.DependencyInjection;

using ReactiveUI;

using Splat;

namespace Velrivel.Desktop.Views
{
    public class MainWindow : Avalonia.ReactiveUI.ReactiveWindow<IMainWindowViewModel>
    {
        public MainWindow()
        {
            InitializeComponent();

            WindowState = WindowState.Maximized;

            this.WhenActivated((CompositeDisposable disposables) =>
            {
                #region Main

                // Waits for a non-null ViewModel before registering both interaction handlers.
                // Each registration is disposed with the activation scope, so deactivation
                // unregisters them.
                this.WhenAnyValue(x => x.ViewModel)
                .Where(viewModel => viewModel != null)
                .Subscribe((IMainWindowViewModel viewModel) =>
                {
                    ViewModel!.OpenMainWindowDialog
                    .RegisterHandler(OpenTipDialog)
                    .DisposeWith(disposables);

                    viewModel.Confirm.RegisterHandler(GetConfimDialogResult).DisposeWith(disposables);
                }).DisposeWith(disposables);

                // Relies on the UserName field found in InitializeComponent; the subscription ends
                // when the window deactivates.
                UserName.ObservableForProperty(x => x.Text).Subscribe(UserName_TextChanged).DisposeWith(disposables);

                #endregion
            });
        }

        #region Inits

        internal Grid OverlayGrid;
        internal ComboBox language;
        internal TextBlock languageTip;
        internal TextBox UserName;
        internal TextBox Password;
        internal CheckBox AgreePrecautions;
        internal CheckBox RememberPassword;

        #endregion

        private T GetRequiredService<T>() where T : notnull
            => Locator.Current.GetRequiredService<T>();

        #region Event Handlers

        #region First Login Model
        
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips changes where nothing was removed, such as the first selection, or nothing was
            // added. Only the first added item is passed on.
            if (e.RemovedItems.Count == 0) return;
            if (e.AddedItems.Count == 0) return;
            
            var selectedLanguage = (LanguageModel)e.AddedItems[0];
            var tip = ViewModel.Language_SelectionChanged(selectedLanguage);

            // Resetting first means a null tip leaves the tip hidden and empty.
            languageTip.IsVisible = false;
            languageTip.Text = "";
            if (tip != null)
            {
                languageTip.IsVisible = tip.IsVisible;
                languageTip.Text = tip.Text;
            }
        }

        private void AgreePrecautions_Checked(object sender, RoutedEventArgs e)
            => ViewModel.PrecautionsValidation = string.Empty;
        
        private void RememberPassword_Checked(object sender, RoutedEventArgs e)
            => ViewModel.IsRemember = true;
        
        private void About_Click(object sender, RoutedEventArgs e) => new AboutDialog().ShowDialog(this);

        private void OpenFirstLoginModel(object sender, RoutedEventArgs e) =>
            DialogHost.DialogHost.Show(Resources["OffLineDialog"], "MainDialogHost");
        

        #endregion

        #region Overlays

        /// <summary>
        /// The overlay is raised above other content at ZIndex 1000 and sent behind it at -1.
        /// </summary>
        public void ShowOverlay() => OverlayGrid.ZIndex = 1000;
        public void HideOverlay() => OverlayGrid.ZIndex = -1;

        #endregion

        #region Hanlde State Changed
        
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            // Copies each window state change into the view model. The null-conditional covers
            // changes made before a ViewModel exists, such as the maximize in the constructor.
            if (change.Property == WindowStateProperty) ViewModel?.CustomWindowState = (WindowState)change.NewValue;
            
            base.OnPropertyChanged(change);
        }
        #endregion

        #endregion

        #region Init

        public void InitializeComponent(bool loadXaml = true, 
                                        bool attachDevTools = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);

            OverlayGrid = this.FindControl<Grid>(nameof(OverlayGrid));
            language = this.FindControl<ComboBox>(nameof(language));
            languageTip = this.FindControl<TextBlock>(nameof(languageTip));
            UserName = this.FindControl<TextBox>(nameof(UserName));
            Password = this.FindControl<TextBox>(nameof(Password));
            AgreePrecautions = this.FindControl<CheckBox>(nameof(AgreePrecautions));
            RememberPassword = this.FindControl<CheckBox>(nameof(RememberPassword));
        }
        #endregion

        #region Custom Dialogs

        /// <summary>
        /// The input pairs a show flag with a dialog resource key. Both login keys show
        /// UserLoginDialog, await its close and return the result as a string, or an empty string
        /// when it is null. For any other key, true shows the resource named by the key without
        /// awaiting it, and false closes MainDialogHost if it is open; either way the output is
        /// empty.
        /// </summary>
        private async Task OpenTipDialog(IInteractionContext<(bool, string), string?> interaction)
        {
            if (interaction.Input.Item2 == "PreUserLoginDialog")
            {
                 var result = await DialogHost.DialogHost.Show(Resources["UserLoginDialog"], "MainDialogHost");
                 interaction.SetOutput(result != null ? result.ToString() : "");
            }
            else if (interaction.Input.Item2 == "PreUserLoginForCustomerParamDialog")
            {
                 var result = await DialogHost.DialogHost.Show(Resources["UserLoginDialog"], "MainDialogHost");
                 interaction.SetOutput(result != null ? result.ToString() : "");
            }
            else
            {
                if (interaction.Input.Item1)
                    DialogHost.DialogHost.Show(Resources[interaction.Input.Item2], "MainDialogHost");
                else if (DialogHost.DialogHost.IsDialogOpen("MainDialogHost"))
                    DialogHost.DialogHost.Close("MainDialogHost");

                interaction.SetOutput("");
            }
        }


        private async Task GetConfimDialogResult(IInteractionContext<string, DialogResult> interaction)
        {
            // A dialog closed without a result counts as Yes.
            var result = DialogResult.Yes;
            // The input is the dialog's resource key; the value the dialog closes with is cast to
            // DialogResult.
            var dialogResult = await DialogHost.DialogHost.Show(Resources[interaction.Input], "MainDialogHost");
            if (dialogResult != null) result = (DialogResult)dialogResult;
            interaction.SetOutput(result);
        }
        #endregion

        /// <summary>
        /// Example with a stored, remembered user admin: typing admi clears Password, and returning
        /// to admin restores the stored password. A differing name clears it whether or not the
        /// user is remembered, and a null value clears nothing.
        /// </summary>
        private void UserName_TextChanged(ReactiveUI.IObservedChange<TextBox, string> change)
        {
            if (change.Value != null && ViewModel.DBUserModel != null && change.Value != ViewModel.DBUserModel.UserName)
            {
                ViewModel.Password = string.Empty;

                return;
            }

            if (ViewModel.DBUserModel != null && ViewModel.DBUserModel.IsRemember && change.Value == ViewModel.DBUserModel.UserName)
            {
                ViewModel.Password = ViewModel.DBUserModel.Password;
            }
        }
    }

}
