using Microsoft.Win32;
using System;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;

using System.Windows.Media;

using Image = System.Drawing.Image;

namespace Dorvirel
{
    public enum OptimizationType
    {
        Action,
        Setting,
        Upgrade,
    }

    /// <summary>
    /// The ordering suggests None sits lowest.
    /// </summary>
    public enum PrivacyPolicy
    {
        None,
        Restricted,
        Open
    }

    /// <summary>
    /// A static bool starts false, so recommendations stay hidden until something sets this.
    /// </summary>
    static class Recommendations
    {
        public static bool RecommendationsEnabled;
    }
}
