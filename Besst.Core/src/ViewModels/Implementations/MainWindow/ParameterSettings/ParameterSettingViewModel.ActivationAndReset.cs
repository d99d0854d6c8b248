/*
 * When the page activates, it connects through the parameter service and then starts two
 * background tasks without awaiting them. The first task snapshots the four parameter collections
 * through an XML round trip and, after a pause, reassigns the visible item of each live
 * collection. The second task verifies pro authorisation. CAN notification parsing is restarted
 * and stopped again when the activation's disposables are disposed. The two reset methods lock the
 * other actions, ask the CAN write service to reset, and re-read on success.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DynamicData;
using RestSharp;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings;
public partial class ParameterSettingViewModel : ViewModelBase, IParameterSettingViewModel
{
    async void HandleActivation(CompositeDisposable disposable)
    {
        // The page reads the box, so it is opened here when no other page has opened it yet.
        await _parameterSettingService.ConnectionAsync(false);
        // This task is not awaited, so notification parsing below starts while it runs.
        Task.Run(async () =>
        {
            IsShowIndependentControl = IsIndependentControl;
            // The snapshots keep the current values of each collection. Writing Min into the live
            // items below cannot alter these saved values.
            var tempspeedLimits = DeepCopy<ObservableCollection<SpeedLimit>>.DeepCopyObjectByXml(SpeedLimits);
            var tempassistPowers = DeepCopy<ObservableCollection<AssistPower>>.DeepCopyObjectByXml(AssistPowers);
            var tempassistRatioes = DeepCopy<ObservableCollection<AssistRatio>>.DeepCopyObjectByXml(AssistRatioes);
            var tempstartAccelerationes = DeepCopy<ObservableCollection<StartAcceleration>>.DeepCopyObjectByXml(StartAccelerationes);

            // Each collection needs an item with IsShow set; otherwise these are null and the
            // dereferences below throw inside the task.
            var speedLimit = tempspeedLimits.FirstOrDefault(x => x.IsShow);
            var assistPower = tempassistPowers.FirstOrDefault(x => x.IsShow);
            var assistRatio = tempassistRatioes.FirstOrDefault(x => x.IsShow);
            var startAcceleration = tempstartAccelerationes.FirstOrDefault(x => x.IsShow);

            Thread.Sleep(200);

            var speedLimitValue = speedLimit.Value;
            // The live value is set to Min and then back to the saved value, so it always receives
            // two assignments. For example, a limit of 25 with Min 10 goes 25 → 10 → 25.
            SpeedLimits.FirstOrDefault(x => x.IsShow).Value = (int)speedLimit.Min;
            SpeedLimits.FirstOrDefault(x => x.IsShow).Value = speedLimitValue;
            var assistPowerValue = assistPower.Value;
            AssistPowers.FirstOrDefault(x => x.IsShow).Value = (int)assistPower.Min;
            AssistPowers.FirstOrDefault(x => x.IsShow).Value = assistPowerValue;
            var assistRatioValue = assistRatio.Value;
            AssistRatioes.FirstOrDefault(x => x.IsShow).Value = (int)assistRatio.Min;
            AssistRatioes.FirstOrDefault(x => x.IsShow).Value = assistRatioValue;
            var startAccelerationValue = startAcceleration.Value;
            StartAccelerationes.FirstOrDefault(x => x.IsShow).Value = (int)startAcceleration.Min;
            StartAccelerationes.FirstOrDefault(x => x.IsShow).Value = startAccelerationValue;
        });
        Task.Run(() =>
        {
            VerifyProAuths();
        });

        // Parsing is stopped first, so the start below always begins from a stopped state.
        _notifyService.StopParseNotityCan();
        _notifyService.StartParseNotityCan();
        // Registered with the activation's disposables, so parsing stops when the page
        // deactivates.
        Disposable.Create(() =>
        {
            _notifyService.StopParseNotityCan();
        }).DisposeWith(disposable);
    }

    public class DeepCopy<T>
    {
        /// <summary>
        /// Clones by serialising to XML and reading it back. This carries over only what
        /// XmlSerializer handles, such as public read/write members of types with parameterless
        /// constructors.
        /// </summary>
        public static T DeepCopyObjectByXml(T obj)
        {
            var createStream = new MemoryStream();
            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(createStream, obj);
            // The stream is rewound, because deserialising would otherwise start at its end.
            createStream.Seek(0, SeekOrigin.Begin);
            var newObj = serializer.Deserialize(createStream);
            createStream.Close();
            createStream.Dispose();
            return (T)newObj;
        }
    }
    
    private async Task<bool> Reset()
    {
        // While the reset runs, only the reset flag is true and read, write, export and import are
        // off.
        ResetActive = true;
        ReadActive = !ResetActive;
        WriteActive = !ResetActive;
        ExportActive = !ResetActive;
        ImportActive = !ResetActive;

        bool isOk = false;
        isOk = await _canWriteService.resetParam("1097");
        if (isOk)
        {
            // On success, the parameters are re-read and the flags are set again afterwards. On
            // failure, the flags stay as set above and false is returned.
            await ReadCommand.Execute();
            ResetActive = true;
            ReadActive = !ResetActive;
            WriteActive = !ResetActive;
            ExportActive = !ResetActive;
            ImportActive = !ResetActive;
        }

        return isOk;
    }
    
    /// <summary>
    /// Follows the same pattern as Reset, with the same reset argument, but applies it to the
    /// customer flags and re-reads through the customer read command.
    /// </summary>
    private async Task<bool> ResetCustomerParam()
    {
        ResetCustomerActive = true;
        ReadCustomerActive = !ResetCustomerActive;
        WriteCustomerActive = !ResetCustomerActive;
        ExportCustomerActive = !ResetCustomerActive;
        ImportCustomerActive = !ResetCustomerActive;

        var result = false;
        result = await _canWriteService.resetParam("1097");
        if (result)
        {
            await ReadCustomerParamCommand.Execute();
            ResetCustomerActive = true;
            ReadCustomerActive = !ResetCustomerActive;
            WriteCustomerActive = !ResetCustomerActive;
            ExportCustomerActive = !ResetCustomerActive;
            ImportCustomerActive = !ResetCustomerActive;
        }

        return result;
    }
}
