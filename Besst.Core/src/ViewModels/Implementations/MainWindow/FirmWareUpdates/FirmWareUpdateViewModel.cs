/*
 * GetFirmwareList fills FirmWares with a row for each part that reports a software version,
 * selects the first row, and raises OpenDialog for parts that are not authorised. A file reaches a
 * row from the file picker or from a server download, and LoadBinFile decides whether the row is
 * loaded; Upload then sends it to the box. For the box itself the version is read back right after
 * the upload. For other parts, the service's box-to-part progress event drives the rest, and
 * _burning carries the row across to that handler. All progress and notes go to the shared
 * VersionInfo.
 */
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia.Controls;
using Besst.Avalonia.Interfaces;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.DeviceTool;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.ViewModels.Interfaces.MainWindow.FirmWareUpdates;
using Besst.Events;
using ElneLia.Common;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Besst.Core.ViewModels.Implementations.MainWindow.FirmWareUpdates;

/// <summary>
/// 固件更新: the box and each component online as rows; a bin file is loaded or downloaded for the
/// selected row and flashed through the box, which then writes it onward into the component.
/// </summary>
public partial class FirmWareUpdateViewModel : ViewModelBase, IFirmWareUpdateViewModel
{
    /// <summary>The parts by the type names the server and the bin files use.</summary>
    private static readonly (DEVICE Device, string Name)[] Parts =
        { (DEVICE.BESST, "BST"), (DEVICE.CTL, "CR"), (DEVICE.HMI, "DP"), (DEVICE.BAT, "BT"), (DEVICE.DEVICE_SEN, "SR"), (DEVICE.IOT, "IOT") };

    /// <summary>
    /// Maps a bin's target type to the row names in Parts. DBT_TYPE also maps to "BT", so both
    /// battery targets match the battery row. A type not in the map gives null and so counts as a
    /// mismatch.
    /// </summary>
    private static readonly Dictionary<BinTargetType, string> TargetNames = new()
    {
        [BinTargetType.BST_TYPE] = "BST", [BinTargetType.CR_TYPE] = "CR", [BinTargetType.DP_TYPE] = "DP",
        [BinTargetType.BT_TYPE] = "BT", [BinTargetType.DBT_TYPE] = "BT", [BinTargetType.SR_TYPE] = "SR", [BinTargetType.IOT_TYPE] = "IOT",
    };

    private readonly IFirmWareService _firmWareService;
    private readonly IDeviceToolService _deviceToolService;
    private readonly ILoginService _loginService;
    private readonly IMainWindowProvider _mainWindowProvider;
    /// <summary>
    /// The row being flashed, kept for OnBeestToFirmWareProgress, whose event carries no row.
    /// </summary>
    private FirmWare _burning;

    /// <summary>
    /// English defaults for the notes written into VersionInfo.
    /// </summary>
    private string _textCrcError = "The file is corrupted (CRC error)";
    private string _textBinDataError = "The file is not a valid bin file";
    private string _textNotMatch = "The file does not match this component";
    private string _textDownloadSuccessfully = "Download successfully";
    private string _textDownloadFailed = "Download failed";
    private string _textClearSuccessfully = "The box's bin is cleared";
    private string _textClearFailed = "Failed to clear the box's bin";

    public event OpenDialogEventHandler OpenDialog;
    public event OpenDialogEventHandler CloseDialog;

    [Reactive] public partial List<FirmWare> FirmWares { get; set; }
    [Reactive] public partial FirmWare SelectedFirmware { get; set; }
    [Reactive] public partial string GitInfo { get; set; }
    /// <summary>
    /// One progress and notes object shared by whichever row is being worked on; its Device field
    /// says which.
    /// </summary>
    public VersionInfo VersionInfo { get; } = new();
    /// <summary>
    /// Read by Burned: when true, the box gets a Reset after a successful flash.
    /// </summary>
    public bool IsSendResetCommand { get; set; }

    public ReactiveCommand<Unit, Unit> LoadFileCommand { get; }
    public ReactiveCommand<Unit, Unit> CloudCommand { get; }
    public ReactiveCommand<Unit, string> DownloadCommand { get; }
    public ReactiveCommand<Unit, FIRMWARE_RESULT> UploadCommand { get; }
    public ReactiveCommand<Unit, bool> ClearBoxBinCommand { get; }
    public ReactiveCommand<Unit, Unit> CancelCommand { get; }
    public ReactiveCommand<Unit, VerifyFirmwareApplyResult> PartsNotConsistentCommand { get; }

    public FirmWareUpdateViewModel(IFirmWareService firmWareService, IDeviceToolService deviceToolService,
        ILoginService loginService, IMainWindowProvider mainWindowProvider)
    {
        _firmWareService = firmWareService;
        _deviceToolService = deviceToolService;
        _loginService = loginService;
        _mainWindowProvider = mainWindowProvider;

        // Load and download need a selected row; the flag is re-evaluated whenever
        // SelectedFirmware changes.
        var selected = this.WhenAnyValue(x => x.SelectedFirmware).Select(x => x != null);
        LoadFileCommand = ReactiveCommand.CreateFromTask(OpenBinFile, selected);
        CloudCommand = ReactiveCommand.CreateFromTask(GetCloudFiles);
        DownloadCommand = ReactiveCommand.CreateFromTask(DownloadCloudFile, selected);
        // Upload follows the selected row's IsLoad, which LoadBinFile sets only for a file that
        // passed the check.
        UploadCommand = ReactiveCommand.CreateFromTask(Upload, this.WhenAnyValue(x => x.SelectedFirmware.IsLoad));
        ClearBoxBinCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // The result both sets the note and is returned to subscribers.
            var result = await _deviceToolService.ClearBoxBin();
            VersionInfo.Notes = result ? _textClearSuccessfully : _textClearFailed;
            return result;
        });
        CancelCommand = ReactiveCommand.Create(() =>
        {
            // Clears the service's download flag and ends its box-to-part follow-up.
            _firmWareService.UpdateCanDownFile(false);
            _firmWareService.CancelFromBeestToFirmWareProgress();
        });
        // Applies for every row that is not authorised; before any list has been read, an empty
        // list is sent.
        PartsNotConsistentCommand = ReactiveCommand.CreateFromTask(() =>
            _firmWareService.VerifyFirmwareApplys((FirmWares ?? new()).Where(x => !x.IsAuth).ToList()));

        // Progress as a percent of the total, e.g. 3000 of 12000 gives 25.
        _firmWareService.FromLocalToBeestProgressUpdateEvent += (_, e) => VersionInfo.FromLocalToBeestProgress = e.Upload * 100 / e.Total;
        _firmWareService.CloudBinFileProgressUpdateEvent += (_, e) => VersionInfo.CloudBinFileProgress = e.CurrentCount * 100 / e.TotalCount;
        _firmWareService.DownTextUpdateEvent += (_, e) =>
        {
            // Type 1 texts belong to the computer-to-box stage; any other type belongs to the
            // box-to-part stage.
            if (e.Type == 1) VersionInfo.FromLocalToBeestDownText = e.DownText;
            else VersionInfo.FromBeestToFirmWareDownText = e.DownText;
        };
        _firmWareService.FromBeestToFirmWareProgressUpdateEvent += OnBeestToFirmWareProgress;
    }

    /// <summary>
    /// Reads the box and each component that answers, then the controller's build id; parts the
    /// authorisation service does not authorise (and not ignored) are offered for an application.
    /// </summary>
    public async Task GetFirmwareList()
    {
        await _firmWareService.ConnectionAsync(false);
        var list = new List<FirmWare>();
        foreach (var (device, name) in Parts)
        {
            // Read on a worker thread; a part with no software version gets no row.
            var info = await Task.Run(() => _firmWareService.ReadSerialNumSoftVerInfo(device));
            if (string.IsNullOrEmpty(info.SoftwareVersionNumber)) continue;
            // Rows start authorised; only a successful verification below can clear IsAuth.
            list.Add(new FirmWare
            {
                Device = device, Name = name, CurrentSerialNumber = info.SerialNumber, SoftwareVersion = info.SoftwareVersionNumber,
                SoftwareVersionToShow = info.SoftwareVersionNumber, HardwareVersion = info.HardwareVersion, DeviceType = info.DeviceType, IsAuth = true,
            });
        }
        GitInfo = await Task.Run(() => _firmWareService.ReadControlGitInfo());
        FirmWares = list;
        // The first row (the box, when it answers) is selected; with no rows SelectedFirmware is
        // null and the row commands stay disabled.
        SelectedFirmware = list.FirstOrDefault();

        // When verification fails as a whole, every row stays authorised, so no dialog follows.
        var auth = await _firmWareService.VerifyProAuths(list, 1);
        if (auth.Result)
            foreach (var output in auth.VerifyProAuthOutputs)
                foreach (var row in list.Where(x => x.Device == output.Device))
                    row.IsAuth = output.Status == AuthStatus.AUTH;
        // Ignore entries count only when ticked, and they are matched by serial number.
        var ignored = (await _firmWareService.GetFirmWareIngoreInfoList()).Where(x => x.IsChecked).Select(x => x.Code).ToList();
        var parts = list.Where(x => !x.IsAuth && !ignored.Contains(x.CurrentSerialNumber)).ToList();
        // The dialog opens only when a handler is attached; Message lists the part names, e.g.
        // "CR, DP", and DataList holds their serial numbers.
        if (parts.Count > 0 && OpenDialog != null)
            await OpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
            {
                Identity = "PartsNotConsistentDialog", Message = string.Join(", ", parts.Select(x => x.Name)),
                DataList = parts.Select(x => x.CurrentSerialNumber).ToList(),
            }));
    }

    private async Task OpenBinFile()
    {
        // Only .bin files are offered.
        var dialog = new OpenFileDialog { Filters = new() { new FileDialogFilter { Extensions = new() { "bin" } } } };
        var files = await dialog.ShowAsync(_mainWindowProvider.GetMainWindow());
        // A cancelled dialog changes nothing; only the first chosen file is used.
        if (files?.Length > 0) await LoadBinFile(files[0]);
    }

    /// <summary>
    /// Checks a bin file for the selected row; a good one is loaded for flashing, with a warning
    /// when its target is another component.
    /// </summary>
    public async Task LoadBinFile(string path)
    {
        // Works on the row that was selected when the call started, even if the selection changes
        // during the awaits.
        var row = SelectedFirmware;
        var buffer = await File.ReadAllBytesAsync(path);
        var check = await _firmWareService.BinFileCheck(buffer);
        var target = TargetNames.GetValueOrDefault((await _firmWareService.GetBinFileInfo(buffer)).TargetType);
        VersionInfo.Device = row.Device;
        // Any other result, SUCCESS included, clears the note.
        VersionInfo.CheckBinFileNotes = check switch
        {
            BinFileCheckResult.ERROR_CRC => _textCrcError,
            BinFileCheckResult.ERROR_BIN_DATA => _textBinDataError,
            _ => "",
        };
        VersionInfo.WarnNotesOriginName = row.Name;
        VersionInfo.WarnNotesMatchName = target;
        // The mismatch warning appears only for a file that passed the check, and the file still
        // loads; e.g. a DP bin on the CR row loads with WarnNotesOriginName CR and
        // WarnNotesMatchName DP.
        VersionInfo.WarnNotes = check == BinFileCheckResult.SUCCESS && target != row.Name ? _textNotMatch : "";
        // A failed check also clears the row's earlier file, which disables Upload until a good
        // file is loaded.
        row.Path = check == BinFileCheckResult.SUCCESS ? path : null;
        row.IsLoad = row.Path != null;
    }

    /// <summary>
    /// Looks up each row's firmware on the server by serial number, and its checksum by hardware
    /// version.
    /// </summary>
    private async Task GetCloudFiles()
    {
        // Before any list has been read this runs with no rows, so every serial number sent is
        // null.
        var rows = FirmWares ?? new();
        // The serial number of the row with that name, or null when that part did not answer.
        string Sn(string name) => rows.FirstOrDefault(x => x.Name == name)?.CurrentSerialNumber;
        // The token comes from the stored user; with no user, null is sent.
        var cloud = await _firmWareService.GetBinFileFromCloud(new GetBinFileRequest
        {
            Token = (await _loginService.GetUserFormDB())?.Token,
            BST_SN = Sn("BST"), CR_SN = Sn("CR"), DP_SN = Sn("DP"), BT_SN = Sn("BT"), SR_SN = Sn("SR"), IOT_SN = Sn("IOT"),
        });
        // A null reply or null data updates nothing.
        foreach (var bin in cloud?.Data?.FirmWareInfos ?? new())
            foreach (var row in rows.Where(x => x.Name == bin.Type))
            {
                row.CloudType = bin.Type;
                row.CloudFile = bin.File;
                row.CloudVersion = bin.Version;
                // Update_Time is Unix milliseconds, shown as year-month-day in UTC.
                row.CloudUpdateTime = DateTimeOffset.FromUnixTimeMilliseconds(bin.Update_Time).ToString("yyyy-MM-dd");
                row.CloudMessage = bin.Message;
                row.CloudNote = bin.Release_Note;
                // A second request for each matching row fetches the checksum; a null reply leaves
                // CheckSum null.
                row.CheckSum = (await _firmWareService.GetBinFileFromCloudByList(new GetBinFileByListRequest
                {
                    Hard_Ver = row.HardwareVersion, SN = row.CurrentSerialNumber,
                }))?.CheckSum;
                row.IsGetCloudFile = true;
            }
    }

    /// <summary>
    /// Downloads the selected row's server file (checksum checked) and loads it in place of the
    /// row's file; a cancelled or failed download leaves none loaded.
    /// </summary>
    private async Task<string> DownloadCloudFile()
    {
        var row = SelectedFirmware;
        // Clearing Path and IsLoad first keeps Upload disabled while the download runs.
        row.Path = null;
        row.IsLoad = false;
        VersionInfo.Device = row.Device;
        VersionInfo.CloudBinFileProgress = 0;
        VersionInfo.CloudBinFileDownText = "";
        VersionInfo.CloudBinFileDownloading = true;
        // Runs on a worker thread; an empty path means the download was cancelled or failed.
        var path = await Task.Run(() => _firmWareService.DownBinFileFromCloud(row));
        VersionInfo.CloudBinFileDownloading = false;
        VersionInfo.CloudBinFileDownText = path != "" ? _textDownloadSuccessfully : _textDownloadFailed;
        // A downloaded file still goes through LoadBinFile's check, which can reject it.
        if (path != "") await LoadBinFile(path);
        return path;
    }

    /// <summary>
    /// Flashes the selected row's file into the box; for a component the box's onward report is
    /// followed in OnBeestToFirmWareProgress.
    /// </summary>
    private async Task<FIRMWARE_RESULT> Upload()
    {
        // The row is also kept in _burning for the progress handler.
        var row = _burning = SelectedFirmware;
        var buffer = await File.ReadAllBytesAsync(row.Path);
        // The check sets the service's CAN-file flag, which picks the transfer mode.
        await _firmWareService.BinFileCheck(buffer);
        // IsBurn is cleared for the new attempt and is set again only by Burned.
        row.IsBurn = false;
        VersionInfo.Device = row.Device;
        // Both stages restart from zero with empty texts.
        VersionInfo.FromLocalToBeestProgress = VersionInfo.FromBeestToFirmWareProgress = 0;
        VersionInfo.FromLocalToBeestDownText = VersionInfo.FromBeestToFirmWareDownText = "";
        VersionInfo.FromLocalToBeestDownloading = true;
        // The service splits the buffer into packets and sends them on a worker thread.
        var result = await Task.Run(() => _firmWareService.UplodaFileFromLocalToBeest(row, _firmWareService.ConvertBufferToPacketList(buffer)));
        VersionInfo.FromLocalToBeestDownloading = false;
        // The box-to-part stage is shown only for a component, and only after a successful upload.
        VersionInfo.FromBeestToFirmWareDownloading = result == FIRMWARE_RESULT.SUCCESS && row.Device != DEVICE.BESST;
        // The box has no onward stage, so its version is read back at once.
        if (result == FIRMWARE_RESULT.SUCCESS && row.Device == DEVICE.BESST) await Burned(row);
        return result;
    }

    private void OnBeestToFirmWareProgress(object sender, UpdateBeestToFirmWareEventArgs e)
    {
        // Percent of the bin's length, e.g. 512 of 2048 gives 25.
        VersionInfo.FromBeestToFirmWareProgress = e.Progress * 100 / e.BinFileBuffLength;
        VersionInfo.FromBeestToFirmWareDownText = e.ProcessStatus;
        // While still in progress, only the display is updated.
        if (e.Progress < e.BinFileBuffLength) return;
        // At the end the service stops reporting before the row is finalised.
        _firmWareService.CancelFromBeestToFirmWareProgress();
        VersionInfo.FromBeestToFirmWareDownloading = false;
        // Off the box's read thread: the version is read back through it.
        Task.Run(() => Burned(_burning));
    }

    /// <summary>
    /// Reads the flashed part's version back and, when SendReset is ticked, resets the box.
    /// </summary>
    private async Task Burned(FirmWare row)
    {
        // Both version fields take the freshly read value.
        row.SoftwareVersion = row.SoftwareVersionToShow = (await _firmWareService.ReadSerialNumSoftVerInfo(row.Device)).SoftwareVersionNumber;
        if (IsSendResetCommand) await _deviceToolService.Reset();
        // IsBurn marks the flash done only after the read-back and the optional reset.
        row.IsBurn = true;
    }
}
