// Stand-in for Prism's region manager (Prism.Regions): remembers which view type is registered
// for each region name.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RegisterViewWithRegion(string regionName, Type viewType);
    }

    public class RegionManager : IRegionManager
    {
        private readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            viewTypes[regionName] = viewType;
        }

        /// <summary>
        /// The view type registered for the region, or null.
        /// </summary>
        public Type GetViewType(string regionName)
        {
            Type viewType;
            viewTypes.TryGetValue(regionName, out viewType);
            return viewType;
        }
    }
}
