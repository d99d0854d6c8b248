/*
 * Reads dealer and customer parameter groups, recording success on the readOrWriteParameterResult
 * field that both methods set and return. Depending on SelectedParamNum, each method then runs a
 * reactive command, and awaiting that command ends early if _cancel emits.
 */
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Helpers;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings
{
    public partial class ParameterSettingViewModel : ViewModelBase, IValidatableViewModel, IParameterSettingViewModel
    {
        public async Task<ReadOrWriteParameterResult> ReadDealerParamsAsync(CancellationToken ct)
        {
            await this.InitParameterSettingForRead();
            // The three reads run one after another, and each runs even if an earlier one returned
            // false.
            bool getGlobalParamN = await this.GetParamInfo1(ct);
            bool getStartAngle = await this.GetStartAngleAsync(ct);
            // A wheel write within the last 4500 ms makes GetWheel run with isInTime true. Older
            // or absent writes pass false, e.g. a write 5000 ms ago gives msSinceWheelWrite 5000 and false.
            double msSinceWheelWrite = (DateTime.Now - this.LastWriteWeelTime).TotalMilliseconds;
            bool isInTime = true;
            if (msSinceWheelWrite > 4500)
            {
                isInTime = false;
            }
            bool getWheel = await this.GetWheel(isInTime, ct);
            if ((this.SelectedParamNum == 0) && (!ct.IsCancellationRequested) && (this.IsShowIndependentControl))
            {
                // This command's outcome is not folded into IsSuccess below.
                await this.ReadCustomerParamCommand.Execute().TakeUntil(this._cancel);
            }
            // All three reads must succeed, so results of true, false and true give false.
            this.readOrWriteParameterResult.IsSuccess = getGlobalParamN && getStartAngle && getWheel;
            return readOrWriteParameterResult;
        }
        public async Task<ReadOrWriteParameterResult> ReadCustomerParamsAsync(CancellationToken ct)
        {
            // GetCustomerParamInfo receives default instead of ct, so ct only decides whether
            // ReadCommand runs afterwards.
            this.readOrWriteParameterResult.IsSuccess = await GetCustomerParamInfo(default);
            if ((this.SelectedParamNum == 1) && (!ct.IsCancellationRequested))
            {
                await this.ReadCommand.Execute().TakeUntil(this._cancel);
            }
            return readOrWriteParameterResult;
        }
    }
}
