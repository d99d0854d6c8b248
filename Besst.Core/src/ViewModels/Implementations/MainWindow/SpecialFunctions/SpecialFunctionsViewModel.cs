/*
 * Backs a screen of special functions: it validates text input for a service interval, an odometer
 * value and a four-digit password, and sends those values, or calibration and card-binding
 * requests, to a controller through ICanWriteService. Six commands share one pattern. Each runs
 * its work on a pool thread. When the command starts executing, an "InProgress" dialog opens. Its
 * boolean result then closes that dialog and opens a success or error dialog on the main thread.
 * Each command stops early when _cancel fires, which both CancelCommand and a dialog closed with
 * DialogResult.No trigger. TabTapped loads current values from ICanReadService, and activation
 * selects the service tab.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.SpecialFunctions;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.ViewModels.Interfaces.MainWindow.SpecialFunctions;
using Besst.Events;
using DialogHost;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SpecialFunctions;

public partial class SpecialFunctionsViewModel : ViewModelBase, ISpecialFunctionsViewModel
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly ILoginService _loginService;
    private readonly ICanWriteService _canWriteService;
    private readonly ICanReadService _canReadService;
    private readonly INotityService _notityService;
    /// <summary>
    /// Message texts shown by the validators and the result dialogs; the five commands that return
    /// bool pick a success or failure pair from these according to their result.
    /// </summary>
    private string _textWait = "Please wait…";
    private string _textSetSuccessfully = "Set successfully";
    private string _textSetFailed = "Set failed";
    private string _textResetSuccessfully = "Reset successfully";
    private string _textResetFailed = "Reset failed";
    private string _textCalibrateSuccessfully = "Calibrate the position sensor successfully";
    private string _textCalibrateFailed = "Fail to calibrate the position sensor";
    private string _textTorqueSuccessfully = "Calibrate the torque successfully";
    private string _textTorqueFailed = "Fail to calibrate the torque";
    private string _textNotGt5000 = "The maximum mileage does not exceed 5000km";
    private string _textEnterFor1000to5000 = "Enter a multiple of 100 from 1000 to 5000";
    private string _textFail = "Set failed";
    private string _textEnterFor0to9999 = "Enter an integer from 0 to 9999";
    private string _textMaximumSpeed = "When the ODO is set to 0, the system will clear the single trip and maximum speed.";
    private string _textSingleTrip = "The ODO should be set larger than the single trip";
    private string _textNewPassword = "Password Requirements";

    public ViewModelActivator Activator { get; } = new();

    /// <summary>
    /// Shared by every long-running command: each execution observable is wrapped in
    /// TakeUntil(_cancel), so one OnNext ends whichever run is active. It is a plain Subject, so a
    /// signal sent while nothing runs is lost and does not cancel the next run.
    /// </summary>
    private ISubject<Unit> _cancel = new Subject<Unit>();
    
    /// <summary>
    /// Holds the validation rules added in the constructor; the rules write their messages into the
    /// *Validation properties as a side effect.
    /// </summary>
    public ValidationContext ValidationContext { get; } = new ValidationContext();
    
    public SpecialFunctionsViewModel(Microsoft.Extensions.Logging.ILogger logger, ILoginService loginService,
        ICanWriteService canWriteService,  ICanReadService canReadService, INotityService notityService)
    {
        // The dependencies are stored before any command is built, because the command lambdas and
        // validation rules read these fields when they run.
        _logger = logger;
        _loginService = loginService;
        _canWriteService = canWriteService;
        _canReadService = canReadService;
        _notityService = notityService;
        // Set here so that a dialog host closing with DialogResult.No reaches DialogClosing and
        // cancels the running command.
        this.DialogClosingCallback = DialogClosing;
       
        #region ServiceMile  
        
        // In ReactiveUI.Validation a rule's message function runs only when its predicate is
        // false, so this rule's function runs for a non-blank value and copies
        // ValidationServiceMile's message into ServiceMileValidation.
        this.ValidationRule(vm => vm.ServiceMile, v => string.IsNullOrWhiteSpace(v), 
            val =>
            {
             
                // TabTapped sets IsDataReading around loading the value from the controller, so a
                // value read from the device leaves ServiceMileValidation unchanged.
                if (!IsDataReading)
                {
                    var validation = ValidationServiceMile(val);
                    this.ServiceMileValidation = validation.Message;
                    return validation.Message;
                }
                return "";
            }); 
        
        // The message function here runs only for a blank value and clears the visible message, so
        // an empty field shows no error text.
        this.ValidationRule(vm => vm.ServiceMile, v => !string.IsNullOrWhiteSpace(v), 
            val =>
            {
                ServiceMileValidation = "";
                return "";
            }); 
        
        // The token ct is passed only to Task.Run, so it can stop the work before it starts but
        // does not interrupt the CAN write once it is awaited.
        this.ResetServiceCommand = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(async ct =>
           {
                return await Task.Run(async () =>
                {
                    bool res = false;
                    // The validator accepts leading zeros, so "01000" passes it, but its length of
                    // 5 fails the length check and nothing is sent.
                    if (ValidationServiceMile(ServiceMile).IsSuccess && ServiceMile.Length > 0 && ServiceMile.Length < 5)
                    {
                        // The validator has already ensured digits only, so TryParse succeeds
                        // here; a failed parse would leave mile at 0 and return false below.
                        int.TryParse(ServiceMile, out int mile);
                        if (mile == 0)
                            return res;
                        // The controller receives ten times the entered value, e.g. "1500" is sent
                        // as 15000.
                        res = await _canWriteService.setClearService(mile * 10);
                       
                    }
                    return res;
                }, ct);
           }).TakeUntil(_cancel)
        );
        
        // Only the rising edge opens the wait dialog; closing it is left to the result handler
        // below.
        this.ResetServiceCommand.IsExecuting.Subscribe( async isExecuting =>
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "InProgress", Message= _textWait,  Model ="SpecialFunction"}));
            }                 
        });

        // A run ended by _cancel yields no result, so this handler does not close the wait dialog
        // in that case.
        this.ResetServiceCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async x => {
            var isSuccess = x;
             await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            // The service interval reuses the "set" texts rather than the "reset" pair.
            string txt  = isSuccess ? this._textSetSuccessfully : this._textSetFailed;
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = isSuccess?"SuccessDialog":"ErrorDialog", Message= txt, IsNeedClose = true})); 
        });
        #endregion
        
        #region ShowServiceTip
        // The tip is shown through the same OpenDialog event as the progress and result dialogs,
        // identified only by the Identity string.
        this.ShowServiceTipCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "SetServiceTipDialog"}));                     
        });
        #endregion
        
        #region ODOMeter  
        
        // Same pair-of-rules scheme as for ServiceMile, without the IsDataReading guard, so a
        // value read in TabTapped is validated as well.
        this.ValidationRule(vm => vm.ODOMeter, v => string.IsNullOrWhiteSpace(v), 
            val =>
            {
                var validation = ValidationODOMeter(val);
                this.ODOMeterValidation = validation.Message;
                return validation.Message;
            }); 
        
        this.ValidationRule(vm => vm.ODOMeter, v => !string.IsNullOrWhiteSpace(v), 
            val =>
            {
                ODOMeterValidation = "";
                return "";
            }); 
        
        // Same structure as ResetServiceCommand; the text is sent as typed, not converted to a
        // number.
        this.SetODOCommand = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(async ct =>
        {
            return await Task.Run(async () =>
            {
                bool res = false;
                // The length check limits the value to at most four characters, matching the
                // 0–9999 range in ValidationODOMeter.
                if (ValidationODOMeter(ODOMeter).IsSuccess && ODOMeter.Length > 0 && ODOMeter.Length < 5)
                {
                    res = await _canWriteService.setODO(ODOMeter);
                   
                }
                return res;
            }, ct);
        }).TakeUntil(_cancel)
        );
        
        this.SetODOCommand.IsExecuting.Subscribe( async isExecuting =>
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "InProgress", Message= _textWait,  Model ="SpecialFunction"}));
            }                 
        });

        this.SetODOCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async x => {
            var isSuccess = x;
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            string txt = isSuccess ? this._textSetSuccessfully : this._textSetFailed;
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = isSuccess?"SuccessDialog":"ErrorDialog", Message= txt, IsNeedClose = true})); 
        });
        #endregion
        
        #region BindCard
        // No input is needed, so there is no validation; the command returns setBindCard's result
        // directly.
        this.BindCardCommand = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(async ct =>
        {
            return await Task.Run(async () =>
            {
                return await _canWriteService.setBindCard();
            }, ct);
        }).TakeUntil(_cancel)
        );
        
        this.BindCardCommand.IsExecuting.Subscribe( async isExecuting =>
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "InProgress", Message= _textWait,  Model ="SpecialFunction"}));
            }                 
        });
        
        this.BindCardCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async x => {
            var isSuccess = x;
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            string txt = isSuccess ? this._textSetSuccessfully : this._textSetFailed;
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = isSuccess?"SuccessDialog":"ErrorDialog", Message= txt, IsNeedClose = true})); 
        });
        #endregion
        
        #region NewPassword  
        
        // Fills ResetPasswordValidation for a non-blank password; the next rule clears it for a
        // blank one.
        this.ValidationRule(vm => vm.NewPassword, v => string.IsNullOrWhiteSpace(v), 
            val =>
            {
                var validation = ValidationNewPassword(val);
                this.ResetPasswordValidation = validation.Message;
                return validation.Message;
            }); 
        
        this.ValidationRule(vm => vm.NewPassword, v => !string.IsNullOrWhiteSpace(v), 
            val =>
            {
                ResetPasswordValidation = "";
                return "";
            }); 
        
        // The password is checked again at execution time, so a command run with invalid text
        // returns false without writing anything.
        this.ResetPassWordCommand = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(async ct =>
        {
            return await Task.Run(async () =>
            {
                bool res = false;
                if (ValidationNewPassword(NewPassword).IsSuccess)
                {
                    res = await _canWriteService.resetPassWord(NewPassword);
                   
                }
                return res;
            }, ct);
        }).TakeUntil(_cancel)
        );
        
        this.ResetPassWordCommand.IsExecuting.Subscribe( async isExecuting =>
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "InProgress", Message= _textWait,  Model ="SpecialFunction"}));
            }                 
        });

        this.ResetPassWordCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async x => {
            var isSuccess = x;
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            string txt = isSuccess ? this._textResetSuccessfully : this._textResetFailed;
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = isSuccess?"SuccessDialog":"ErrorDialog", Message= txt, IsNeedClose = true})); 
        });
        #endregion
        
        #region POSCalib
        // Only this command frames its work with StartParseNotityCan and StopParseNotityCan,
        // because its result comes from a value reported back by the controller rather than from
        // the write call alone.
        this.PosCalibCommand = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(async ct =>
        {
            return await Task.Run(async () =>
            {
                // Parsing starts before the calibration request is sent, so a status reported
                // right after the request is not missed.
                _notityService.StartParseNotityCan();
                bool res = await _canWriteService.setControllerCalib();
                if (res)
                {
                    // The 500 ms pause gives the controller time to report before the first poll,
                    // since any value other than "2" ends the wait at once. After that, ClibPos is
                    // polled every 3 ms while it reads "2" and the job is not cancelled, and only
                    // "1" counts as success.
                    System.Threading.Thread.Sleep(500);
                    while (NotityService.ClibPos == "2" && !ct.IsCancellationRequested)
                    {
                        System.Threading.Thread.Sleep(3);
                    }
                    res = NotityService.ClibPos == "1";
                }
                return res;
                                
            }, ct);
        }).TakeUntil(_cancel).Finally(_notityService.StopParseNotityCan)
        );
        
        this.PosCalibCommand.IsExecuting.Subscribe( async isExecuting =>
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "InProgress", Message= _textWait,  Model ="SpecialFunction"}));
            }                 
        });

        this.PosCalibCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async x => {
            // The parsing started inside PosCalibCommand stops when the run ends, with a result,
            // cancelled or failed.
            var isSuccess = x;
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            string txt = isSuccess ? this._textCalibrateSuccessfully : this._textCalibrateFailed;
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = isSuccess?"SuccessDialog":"ErrorDialog", Message= txt, IsNeedClose = true})); 
        });
        #endregion
        
        #region ShowPOSCalibTip
        this.ShowPosTipCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "PosCliabTipDialog"}));                     
        });
        #endregion

        #region Torque
        // Returns setTorqueCalib's own result; unlike position calibration, there is no polling
        // afterwards.
        this.TorqueCalibCommand = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(async ct =>
        {
            return await Task.Run(async () =>
            {
                return  await _canWriteService.setTorqueCalib();
            }, ct);
        }).TakeUntil(_cancel)
        );
        
        this.TorqueCalibCommand.IsExecuting.Subscribe( async isExecuting =>
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = "InProgress", Message= _textWait,  Model ="SpecialFunction"}));
            }                 
        });

        this.TorqueCalibCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async x => {
            var isSuccess = x;
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            string txt = isSuccess ? this._textTorqueSuccessfully : this._textTorqueFailed;
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel  { Identity = isSuccess?"SuccessDialog":"ErrorDialog", Message= txt, IsNeedClose = true})); 
        });
        #endregion
        
        // Sends one signal to _cancel; the command itself finishes at once and does not wait for
        // the cancelled run to stop.
        this.CancelCommand = ReactiveCommand.CreateFromTask(async () =>
        { 
            _cancel.OnNext(Unit.Default);
        });
        
        // On every activation the password field is emptied and the service tab is selected, which
        // reloads the service mileage from the controller.
        this.WhenActivated((CompositeDisposable disposable) =>
        {
            NewPassword = string.Empty;
            TabTapped("SetServiceTip"); 
            Disposable.Create(() =>
                {
                    
                }
            ).DisposeWith(disposable);
        });
    }
    #region ResetService
    public ReactiveCommand<Unit, bool> ResetServiceCommand { get; }
    #endregion

    #region ShowServiceTip
    public ReactiveCommand<Unit,Unit> ShowServiceTipCommand { get; }
    #endregion
    
    #region SetODO
    public ReactiveCommand<Unit, bool> SetODOCommand { get; }
    #endregion
    
    #region BindCard
    public ReactiveCommand<Unit, bool> BindCardCommand { get; }
    #endregion
    
    #region ResetPassword
    public ReactiveCommand<Unit, bool> ResetPassWordCommand { get; }
    #endregion
    
    #region POSCalib
    public ReactiveCommand<Unit, bool> PosCalibCommand { get; }
    #endregion
    
    #region POSCalibTip
    public ReactiveCommand<Unit, Unit> ShowPosTipCommand { get; }
    #endregion
    
    #region Torque
    public ReactiveCommand<Unit, bool> TorqueCalibCommand { get; }
    #endregion
    public ReactiveCommand<Unit, Unit> CancelCommand { get; }
    
    /// <summary>
    /// Only DialogResult.No cancels a run; any other closing parameter lets the running command
    /// continue.
    /// </summary>
    private void DialogClosing(object sender, DialogClosingEventArgs eventArgs)
    {
        if (eventArgs.Parameter is DialogResult.No)
        {
            _cancel.OnNext(Unit.Default);
        }
    }
    
    #region Validation
    /// <summary>
    /// Accepts only whole multiples of 100 from 1000 to 5000. For example, "1500" succeeds, "1050"
    /// and "500" get the range message, and "6000" gets the over-5000 message. Regex.IsMatch throws
    /// on null, so a null value ends in the catch with _textFail.
    /// </summary>
    public ValidationResult ValidationServiceMile(string val)
    {
        var result = new ValidationResult(){ IsSuccess = false, Message = ""};
        try
        {
            // The pattern allows digits only, with no sign, point or spaces, so an empty string
            // fails here and gets the range message.
            var regex = new Regex("^[0-9]\\d*$");
            if (!regex.IsMatch(val))
            {
                result.Message = _textEnterFor1000to5000;
            }
            else
            {
                double mileage = Double.Parse(val, CultureInfo.InvariantCulture);
                // The over-5000 case is tested first so that it gets its own message before the
                // multiple-of-100 check.
                if (mileage > 5000)
                {
                    result.Message = _textNotGt5000;
                }
                else if (mileage % 100 == 0 && ((mileage/100) >= 10 && (mileage / 100) <= 50))
                {
                    result.IsSuccess = true;
                }
                else
                {
                    result.Message = _textEnterFor1000to5000;
                }
            }
        }
        catch(Exception ex)
        {
            result.Message = _textFail;
            _logger.LogError("【ValidationServiceMile】Error：" + ex.Message);
        }
        ;
        return result;
    }
    
    /// <summary>
    /// Accepts a whole number from 0 to 9999 that is not below a tenth of Trip. For example, with
    /// Trip "1234" the limit is 123.4, so "100" fails with _textSingleTrip and "124" passes.
    /// </summary>
    public ValidationResult ValidationODOMeter(string  val)
    {
        var result = new ValidationResult(){ IsSuccess = false, Message = ""};
        try
        {
            var regex = new Regex("^[0-9]\\d*$");
            if (!regex.IsMatch(val))
            {
                result.Message = _textEnterFor0to9999;
            }
            else
            {
                double mileage = Double.Parse(val, CultureInfo.InvariantCulture);
                // If Trip is empty or not a number, tripMile stays 0 and the single-trip
                // comparison never fails.
                int.TryParse(Trip, out int tripMile);
                if (mileage < 0 || mileage > 9999)
                {
                    result.Message = _textEnterFor0to9999;
                }
                else if (mileage % 1 != 0)
                {
                    result.Message = _textEnterFor0to9999;
                }
                else if(mileage == 0)
                {
                    // Zero is a success, but it carries a notice message, so ODOMeterValidation
                    // shows text even though the value is accepted.
                    result.IsSuccess = true;
                    result.Message = _textMaximumSpeed;
                }
                else if (mileage < tripMile * 0.1)
                {
                    // Zero is handled before this branch, so setting 0 is never rejected by the
                    // trip comparison.
                    result.IsSuccess = false;
                    result.Message = _textSingleTrip;
                }
                else
                {
                    result.IsSuccess = true;
                    result.Message = "";
                }
            }
        }
        catch(Exception ex)
        {
            result.Message = _textFail;
            _logger.LogError("【ValidationODOMeter】Error：" + ex.Message);
        }
        ;
        return result;
    }
    
    /// <summary>
    /// Requires exactly four characters, all of them digits, such as "0420"; "12a4" fails the
    /// pattern and "123" fails the length check. A null value throws on Length and ends in the
    /// catch with _textFail.
    /// </summary>
    public ValidationResult ValidationNewPassword(string val)
    {
        var result = new ValidationResult(){ IsSuccess = false, Message = ""};
        try
        {
            if (val.Length != 4)
            {
                result.IsSuccess = false;
                result.Message = _textNewPassword;
            }
            else
            {
                var regex = new Regex("^[0-9]\\d*$");
                if (!regex.IsMatch(val))
                {
                    result.Message = _textNewPassword;
                }
                else
                {
                    // Four digits always parse to a value from 0 to 9999, so in practice the range
                    // check below rejects nothing.
                    double passwordNumber = Double.Parse(val, CultureInfo.InvariantCulture);
                    if (passwordNumber < 0 || passwordNumber > 9999)
                    {
                        result.Message = _textNewPassword;
                    }
                    else
                    {
                        result.IsSuccess = true;
                    }
                }
            }
        }
        catch(Exception ex)
        {
            result.Message = _textFail;
            _logger.LogError("【ValidationServiceMile】Error：" + ex.Message);
        }
        ;
        return result;
    }
    #endregion
    
    /// <summary>
    /// As an async void method, it lets any exception from the read calls escape to the
    /// synchronization context instead of reaching the caller; callers also cannot await the load.
    /// </summary>
    public async void TabTapped(string tabText)
    {
        // TabText is set before any read, so the selected tab changes at once even while the
        // device read is pending.
        TabText = tabText;
        if (TabText == "SetODO")
        {
            var odo = await _canReadService.getODO();
            // Trip is assigned before ODOMeter because setting ODOMeter runs ValidationODOMeter,
            // which compares against Trip.
            Trip = odo.Trip;
            ODOMeter = odo.Odometer;
        }

        if (TabText == "SetServiceTip")
        {
            // The flag covers only the assignment below, so the ServiceMile rule skips its message
            // for the loaded value.
            IsDataReading =  true;
            ServiceMile = await _canReadService.getServiceMile();
            IsDataReading = false;
        }
    }
    
    #region Events
    /// <summary>
    /// Callers await the returned task of these events; the view layer subscribes here to show and
    /// close dialogs by Identity.
    /// </summary>
    public event OpenDialogEventHandler OpenDialog;
    public event OpenDialogEventHandler CloseDialog;
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
    #endregion
    
    #region ODOMeter
    /// <summary>
    /// Edited by the user or loaded in TabTapped; SetODOCommand sends it as a string.
    /// </summary>
    [Reactive]
    public partial string ODOMeter { get; set; }
    
    /// <summary>
    /// Written only by the ODOMeter validation rules, never by the command.
    /// </summary>
    [Reactive]
    public partial string ODOMeterValidation { get; set; }
    #endregion
    
    #region ServiceMile
    /// <summary>
    /// Holds the interval as entered; the command sends ten times its numeric value.
    /// </summary>
    [Reactive]
    public partial string ServiceMile { get; set; }
    
    /// <summary>
    /// Read by the first ServiceMile validation rule; it is a plain property and raises no change
    /// notification.
    /// </summary>
    public bool IsDataReading { get; set; } = false;
    
    [Reactive]
    public partial string ServiceMileValidation { get; set; }
    
    public bool IsExecuting { get; }
    #endregion
    
    #region Trip
    /// <summary>
    /// Loaded together with ODOMeter in TabTapped and used only as the lower bound in
    /// ValidationODOMeter.
    /// </summary>
    [Reactive]
    public partial string Trip { get; set; }
    #endregion
    /// <summary>
    /// Assigned once in the constructor to DialogClosing.
    /// </summary>
    public DialogHost.DialogClosingEventHandler DialogClosingCallback { get; }

    #region NewPassword
    /// <summary>
    /// Cleared on each activation so an earlier entry is not kept between visits.
    /// </summary>
    [Reactive]
    public partial string NewPassword { get; set; }
    
    [Reactive]
    public partial string ResetPasswordValidation { get; set; }
    #endregion
    
    #region DialogText
    [Reactive]
    public partial string DialogText { get; set; }
    #endregion
    /// <summary>
    /// Compared against "SetODO" and "SetServiceTip" in TabTapped to decide which values to read.
    /// </summary>
    [Reactive]
    public partial string TabText { get; set; }
}
