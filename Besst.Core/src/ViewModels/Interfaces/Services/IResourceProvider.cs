namespace Besst.Core.ViewModels.Services.Interfaces;

/// <summary>
/// Text of the program's resources by key.
/// </summary>
public interface IResourceProvider
{
    string GetResourceByName(string name);
}
