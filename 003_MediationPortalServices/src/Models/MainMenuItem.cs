using System.Collections.Generic;
using System.Web;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Menu entry that may nest further entries to any depth through SubItems; IconClass is set
    /// only after construction.
    /// </summary>
    public class MainMenuItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainMenuItem"/> class.
        /// </summary>
        /// <param name="menuTitle">The menu title.</param>
        /// <param name="href">The href.</param>
        /// <param name="subItems">The sub items.</param>
        public MainMenuItem(string menuTitle, string href, List<MainMenuItem> subItems)
        {
            // Sub items are stored as passed, so a null list stays null; callers reading SubItems
            // must allow for that.
            this.MenuTitle = menuTitle;
            this.Href = href;
            this.SubItems = subItems;
        }

        /// <summary>
        /// Gets or sets the menu title.
        /// </summary>
        /// <value>
        /// The menu title.
        /// </value>
        public string MenuTitle { get; set; }

        /// <summary>
        /// Gets or sets the href.
        /// </summary>
        /// <value>
        /// The href.
        /// </value>
        public string Href { get; set; }

        /// <summary>
        /// Gets or sets the sub items.
        /// </summary>
        /// <value>
        /// The sub items.
        /// </value>
        public List<MainMenuItem> SubItems { get; set; }

        /// <summary>
        /// Gets or sets the icon class.
        /// </summary>
        /// <value>
        /// The icon class.
        /// </value>
        public string IconClass { get; set; }
    }
}
