namespace Besst.Avalonia.Interfaces;

/// <summary>
/// Closes the program.
/// </summary>
public interface IApplicationCloser
{
    void CloseApp();
}
