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
    /// The user's choice in privacy.txt: None (terms not accepted), Restricted, or Open (benchmark data shared).
    /// </summary>
    public enum PrivacyPolicy
    {
        None,
        Restricted,
        Open
    }

    /// <summary>
    /// Whether the recommendations badge shows; F2 turns it on and off.
    /// </summary>
    static class Recommendations
    {
        public static bool RecommendationsEnabled;
    }
}
