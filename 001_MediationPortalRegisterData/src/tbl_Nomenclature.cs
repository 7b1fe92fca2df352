/*
 * Maps a table name to the title displayed for it, with a flag for whether it is visible.
 */
using System;

namespace MediationPortal.RegisterData
{
    public class tbl_Nomenclature
    {
        public System.Guid GUID { get; set; }

        public string TableName { get; set; }

        public string TitleToBeDisplayed { get; set; }

        public bool IsVisible { get; set; }
    }
}
