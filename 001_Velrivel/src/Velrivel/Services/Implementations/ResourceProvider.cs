using System;

using Velrivel.Core.ViewModels.Services.Interfaces;
using Velrivel.Desktop.Properties;

namespace Velrivel.Services.Implementations
{
    public class ResourceProvider : IResourceProvider
    {
        public string GetResourceByName(string name)
        {
            // A name with no entry throws instead of returning null, so callers always get a
            // string back.
            return Resources.ResourceManager.GetString(name) ??
                   throw new ArgumentException(name);
        }
    }
}
