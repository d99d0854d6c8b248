namespace Besst.Core.ViewModels.Interfaces.Settings;

/// <summary>
/// A settings page: the dialog activates it, asks whether it changed and saves it.
/// </summary>
public interface ISettingsViewModel
{
    bool IsChanged { get; }

    void Activate();

    void SaveChanges();
}
