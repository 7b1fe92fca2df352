/*
 * Describes one menu page and, through the nested Child type, a tree of menu nodes. The
 * parameterless constructor only prepares an empty upload list. The row constructor copies fields
 * from a tbl_MenuDefinition record and creates no list. Code that reads UploadedFiles must
 * therefore know which constructor built the object.
 */
using MediationPortal.RegisterData;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MediationPortal.Services.Models.ContentManagement
{
    // View Model for menu
    public class MenuDefinition
    {
        public Guid Id { get; set; }

        public string PageHeader { get; set; }

        public string URL { get; set; }

        public int? Level { get; set; }

        public string SourceCodeViewPath { get; set; }

        public bool? IsGloballyVisible { get; set; }

        public DateTime? LastModificationUTC { get; set; }

        public string LinkInformation { get; set; }

        public string HTMLContent { get; set; }

        public bool IsHidden { get; set; }
        
        public bool IsSystemPage { get; set; }

        public int? RowNumber { get; set; }

        public string Icon { get; set; }

        public List<string> UploadedFiles { get; set; }

        public List<string> AssignedToRoles { get; set; }

        public string MenuLabel { get; set; }

        public bool PageType { get; set; }

        public bool MenuType { get; set; }

        public string ParentGUID { get; set; }

        public string Page { get; set; }

        public bool Is_Active { get; set; }

        public MenuDefinition()
        {
            this.UploadedFiles = new List<string>();
        }

        /// <summary>
        /// Copies the stored row field by field and turns Id into a Guid, so an Id the Guid
        /// constructor rejects makes construction throw. IsSystemPage, UploadedFiles,
        /// AssignedToRoles, PageType, MenuType, Page and Is_Active are not set here and keep their
        /// defaults: false for the bools, null for the lists and for Page.
        /// </summary>
        public MenuDefinition(tbl_MenuDefinition model)
        {
            this.HTMLContent = model.HTMLContent;
            this.Id = new Guid(model.Id);
            this.MenuLabel = model.MenuLabel;
            this.PageHeader = model.PageHeader;
            this.URL = model.URL;
            this.Level = model.Level;
            this.ParentGUID = model.ParentGUID;
            this.SourceCodeViewPath = model.SourceCodeViewPath;
            this.IsGloballyVisible = model.IsGloballyVisible;
            this.LastModificationUTC = model.LastModificationUTC;
            this.LinkInformation = model.LinkInformation;
            this.HTMLContent = model.HTMLContent;
            this.IsHidden = model.IsHidden;
            this.RowNumber = model.RowNumber;
            this.Icon = model.Icon;
        }

        /// <summary>
        /// Node of a menu tree: ParentGUID and level place it under its parent, children holds the
        /// nodes nested under it, and RowNumber and IsHidden are carried along from the page.
        /// </summary>
        public class Child
        {
            public string id { get; set; }

            public string icon { get; set; }

            public string MenuLabel { get; set; }

            public bool active { get; set; }

            public bool dropdown { get; set; }

            public string URL { get; set; }

            public int? level { get; set; }

            public string ParentGUID { get; set; }

            public int? RowNumber { get; set; }

            public bool IsHidden { get; set; }

            /// <summary>
            /// A field initialized inline, so each new node starts with an empty child list rather
            /// than null.
            /// </summary>
            public List<MenuDefinition.Child> children = new List<MenuDefinition.Child>();
        }
    }
}
