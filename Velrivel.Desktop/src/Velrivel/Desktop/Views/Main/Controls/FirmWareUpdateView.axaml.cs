/*
 * Code-behind for the firmware update view, bound to an IFirmWareUpdateViewModel. It passes the
 * reset checkbox's state to the view model. When a firmware text box gains focus, it makes that
 * box's firmware the view model's selected firmware.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;

using Avalonia.Controls;
using Avalonia.Interactivity;

using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.ViewModels.Interfaces.MainWindow.FirmWareUpdates;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Avalonia.Input;
using Besst.Core.Services.Abstractions.Models.Enums;
using Avalonia.Media;

namespace Velrivel.Desktop.Views.Main.Controls
{
    public class FirmWareUpdateView : ReactiveUserControl<IFirmWareUpdateViewModel>
    {
        public FirmWareUpdateView()
        {
            InitializeComponent();

            this.WhenActivated((Action<IDisposable> d) => { });
        }

        #region Event Handlers

        /// <summary>
        /// Unchecking clears the flag and then runs the clear command. Subscribe is what makes the
        /// ReactiveCommand's returned observable actually execute.
        /// </summary>
        private void SendReset_Unchecked(object sender, RoutedEventArgs e)
        {
            ViewModel.IsSendResetCommand = false;
            ViewModel.ClearBoxBinCommand.Execute().Subscribe();
        }

        private void SendReset_Checked(object sender, RoutedEventArgs e)
            => ViewModel.IsSendResetCommand = true;

        private void FirmWareFocus(object sender, GotFocusEventArgs e)
        {
            var currFirmWare = (FirmWare)((sender as TextBox).DataContext);
            var selectedFirmWare = ViewModel.SelectedFirmware;
            // Switches only when both values are non-null and differ, so focusing while nothing is
            // selected never creates a selection.
            if (currFirmWare != null && selectedFirmWare != null && selectedFirmWare != currFirmWare )
            {
                ViewModel.SelectedFirmware = currFirmWare;
            }
        }
        
        #endregion


        #region Inits

        internal CheckBox SendReset;

        #endregion

        #region Init

        /// <summary>
        /// The XAML must load first so that FindControl has a tree in which to find the SendReset
        /// checkbox.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

            SendReset = this.FindControl<CheckBox>(nameof(SendReset));
        }
        #endregion

    }
}
