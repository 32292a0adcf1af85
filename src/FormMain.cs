/*
 * Declares a window built on the DotNetBar Office 2007 ribbon form, which gives it ribbon-style
 * chrome and rendering. Constructing it only lays out its controls; it adds no other behavior.
 */
using System.Drawing.Imaging;
using System.Security.Principal;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;
using DevComponents.Editors;
using DevComponents.Tree;
using Cymevio.Animator;
using Cymevio.Animator.Engine;
using Cymevio.Config;
using Cymevio.Common.Database.Provider;
using Cymevio.Common.Framework;
using Cymevio.Common.Utility;
using Cymevio.Common.Timer;
using Cymevio.Database.Logic;
using Cymevio.Database.Core;
using Cymevio.Database.Data;
using Cymevio.Database.Shared;
using Cymevio.Database.Shared.Win;
using Cymevio.Database.Shared.Win.Controls;
using Cymevio.Scripting.Engine;
using Cymevio.Database.Logic.Win;
using IntelliLock.Licensing;

// ReSharper disable once CheckNamespace

namespace Cymevio.Database.Main
{
    public partial class FormMain : DevComponents.DotNetBar.Office2007RibbonForm
    {
        #region constructor & destructor

        /// <summary>
        /// Parameterless, so the Windows Forms designer and callers can create the form without
        /// arguments.
        /// </summary>
        public FormMain()
        {
            // Creates and arranges the ribbon and child controls; any setup that uses them belongs
            // after this line.
            InitializeComponent();
        }

        #endregion
    }
}
