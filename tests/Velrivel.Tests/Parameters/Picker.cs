using System.Reflection;
using Avalonia;
using Avalonia.Controls.Platform;
using Avalonia.Platform.Storage;

namespace Velrivel.Tests.Parameters;

/// <summary>The file dialogs' storage provider in tests: every open or save picks File.</summary>
public class Picker : DispatchProxy
{
    public static string File;

    /// <summary>
    /// Each test sets the app up anew; the dialogs' own service registers itself only in the first
    /// test that opens one, so it is bound here for every test.
    /// </summary>
    public static AppBuilder Use(AppBuilder builder) => builder.With(Create<IStorageProviderFactory, Picker>())
        .With((ISystemDialogImpl)Activator.CreateInstance(typeof(ISystemDialogImpl).Assembly.GetType("Avalonia.Controls.Platform.SystemDialogImpl"), true));

    protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
    {
        "CreateProvider" => Create<IStorageProvider, Picker>(),
        "get_CanOpen" or "get_CanSave" => true,
        "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(new[] { Create<IStorageFile, Picker>() }),
        "SaveFilePickerAsync" => Task.FromResult(Create<IStorageFile, Picker>()),
        "get_Path" => new Uri(File),
        "get_Name" => Path.GetFileName(File),
        _ => null,
    };
}
