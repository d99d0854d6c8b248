/*
 * Reads strings from the generated Resources table. GetResourceByName throws an ArgumentException
 * carrying the name when no entry exists, while GetString returns null.
 */
using System;

using Besst.Core.Converters;
using Besst.Core.ViewModels.Services.Interfaces;
using Velrivel.Desktop.Properties;

namespace Velrivel.Services.Implementations
{
    public class ResourceProvider : IResourceProvider, IResource
    {
        public string GetResourceByName(string name)
        {
            return Resources.ResourceManager.GetString(name) ??
                   throw new ArgumentException(name);
        }

        /// <summary>
        /// Null for a key with no entry.
        /// </summary>
        public string GetString(string key) => Resources.ResourceManager.GetString(key);
    }
}
