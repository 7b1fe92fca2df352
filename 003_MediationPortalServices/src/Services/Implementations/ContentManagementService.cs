/*
 * Reads and edits portal navigation and content over one shared Entity Framework context. Menu
 * buttons and content pages are both rows of tbl_MenuDefinition: buttons form a tree through
 * ParentGUID and Level, with top-level rows pointing at themselves, and content pages are rows
 * saved as hidden with a header and HTML. The role link table decides which buttons a caller sees,
 * and the two reorder helpers shift sibling RowNumber values before a button is created or
 * updated. Service texts are edited with a revision row written first, keyed by a GUID that is
 * drawn ahead of time, so a caller handed that GUID can later fetch the exact text that was
 * current. Most public methods catch exceptions and return them through OperationResult rather
 * than throwing.
 */
using AutoMapper;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MediationPortal.Services.Services.Implementations
{
    /// <summary>
    /// Every query and change goes through the single injected context db, and each public method
    /// that writes ends with its own SaveChanges. The reorder helpers also save partway through a
    /// create or update, so those shifts are stored before the calling method finishes its own
    /// work.
    /// </summary>
    public class ContentManagementService : IContentManagementService
    {
        /// <summary>
        /// Shared entity context; changes tracked from any method are committed by the next
        /// SaveChanges call on it.
        /// </summary>
        private readonly MediationPortalEntitiesLoggable db;
        private readonly IAttachedDocumentService _attachedDocumentService;
        private readonly IUserManagementService _userManagementService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Leaves every dependency null, so any member that touches db, the mapper or the user
        /// service fails until the other constructor is used.
        /// </summary>
        public ContentManagementService()
        {

        }
        public ContentManagementService(MediationPortalEntitiesLoggable database, IAttachedDocumentService attachedDocumentService, IMapper mapper, IUserManagementService userManagementService)
        {
            db = database;
            _attachedDocumentService = attachedDocumentService;
            _mapper = mapper;
            _userManagementService = userManagementService;
        }

        #region Pages

        /// <summary>
        /// Builds the navigation tree. It loads flat rows, nests each level under its parent from
        /// the deepest level upward, keeps only the top level, counts pages, and slices a page of
        /// results only for the public call. A null isGloballyVisible selects the public call,
        /// which keeps inactive rows and skips role filtering; true or false filters on that flag,
        /// keeps only active rows, and for true also filters by the caller's role.
        /// </summary>
        public OperationResult<object> GetMenuDefinitionsForNavigation(bool? isGloballyVisible, int page, int pageSize)
        {
            try
            {
                var currentUserGUID = CustomAppContext.Current.UserId;
                // The user service is consulted only when a user id is present; anonymous callers
                // go forward with a null currentUser.
                var currentUser = currentUserGUID != null ? _userManagementService.GetUserInfo(currentUserGUID).ResultData : null;
                List<string> filterByRoleId = null;

                var pages = 1;
                var isPublic = false;

                List<MenuDefinition.Child> menuDefinitions = null;
                if (isGloballyVisible.HasValue)
                {
                    // Rows start with active false and no children. The children are filled in by
                    // the nesting loop below, which matches on id and ParentGUID.
                    menuDefinitions = db.tbl_MenuDefinition.Where(x => x.IsGloballyVisible == isGloballyVisible && x.IsHidden == false && x.Is_Active == true).
                           Select(x => new MenuDefinition.Child()
                           {
                               active = false,
                               dropdown = false,
                               icon = x.Icon == null ? string.Empty : x.Icon,
                               id = x.Id,
                               MenuLabel = x.MenuLabel,
                               level = x.Level,
                               URL = x.URL,
                               ParentGUID = x.ParentGUID,
                               RowNumber = x.RowNumber,
                               IsHidden = x.IsHidden
                           }).OrderBy(x => x.level).ToList();

                    // Role filtering applies only to globally visible menus. It runs before
                    // nesting, so a child whose parent was filtered out finds no parent below and
                    // disappears with the level it was on.
                    if (isGloballyVisible.Value)
                    {
                        if (currentUser != null)
                        {
                            filterByRoleId = db.tbl_MenuDefinitionToRole.Where(x => x.RoleId == currentUser.RoleId).Select(x => x.DefinitionID).ToList();
                            menuDefinitions = menuDefinitions.Where(x => filterByRoleId.Contains(x.id)).ToList();
                        }
                        else
                        {
                            // Callers with no user get the definitions linked to the Guid.Empty
                            // role id.
                            filterByRoleId = db.tbl_MenuDefinitionToRole.Where(x => x.RoleId == Guid.Empty.ToString()).Select(x => x.DefinitionID).ToList();
                            menuDefinitions = menuDefinitions.Where(x => filterByRoleId.Contains(x.id)).ToList();
                        }
                    }
                }
                else
                {
                    // The public branch copies Is_Active into active instead of filtering on it,
                    // so inactive rows still reach the caller, flagged.
                    isPublic = true;
                    menuDefinitions = db.tbl_MenuDefinition.Where(x => x.IsGloballyVisible == true && x.IsHidden == false).
                    Select(x => new MenuDefinition.Child()
                    {
                        active = x.Is_Active,
                        dropdown = false,
                        icon = x.Icon == null ? string.Empty : x.Icon,
                        id = x.Id,
                        MenuLabel = x.MenuLabel,
                        level = x.Level,
                        URL = x.URL,
                        ParentGUID = x.ParentGUID,
                        RowNumber = x.RowNumber,
                        IsHidden = x.IsHidden
                    }).OrderBy(x => x.level).ToList();
                }

                // The deepest level is the largest Level value, because top-level rows have Level
                // 1. When no row has a level, FirstOrDefault gives 0 and the nesting loop does not
                // run.
                var lowestLevel = menuDefinitions.Where(x => x.level.HasValue).OrderByDescending(x => x.level).Select(x => x.level.Value).FirstOrDefault();


                // The counter i never changes; the loop ends because lowestLevel drops by one on
                // each pass. With levels 1 to 3, pass one hangs the level-3 rows under their
                // level-2 parents and pass two hangs the level-2 rows, already carrying their
                // children, under level 1. The loop then stops at 1.
                for (int i = 1; i < lowestLevel; )
                {
                    // Only rows at the current depth are grouped; their parents sit one level up
                    // in the same list and are updated in place.
                    var menusByLevel = menuDefinitions.Where(x => x.level == lowestLevel).ToList();
                    var parentDefinitions = menusByLevel.Select(x => x.ParentGUID).Distinct().ToArray();

                    for (int l = 0; l < parentDefinitions.Length; l++)
                    {
                        var parentGuid = parentDefinitions[l];
                        // Children are fresh copies ordered by RowNumber. The copy carries the
                        // source item's own children list.
                        var childrenFromLevelDown = menusByLevel.Where(x => x.ParentGUID == parentGuid).Select(x => new MenuDefinition.Child()
                        {
                            active = x.active,
                            dropdown = x.dropdown,
                            children = x.children,
                            icon = x.icon == null ? string.Empty : x.icon,
                            id = x.id,
                            MenuLabel = x.MenuLabel,
                            level = x.level,
                            URL = x.URL,
                            ParentGUID = x.ParentGUID,
                            IsHidden = x.IsHidden,
                            RowNumber = x.RowNumber
                        }).OrderBy(x => x.RowNumber).ToList();

                        // The parent is matched on id alone, so a level-1 row, whose ParentGUID is
                        // its own id, never becomes its own child: level-1 rows are never gathered
                        // here, because the loop stops before level 1.
                        var parentMenu = menuDefinitions.Where(x => x.id == parentGuid).FirstOrDefault();
                        var parentIndexInList = menuDefinitions.IndexOf(parentMenu);
                        // A child whose parent is not in the list, because it was filtered out or
                        // is missing, is dropped quietly and no error is raised.
                        if (parentIndexInList >= 0)
                        {
                            // Setting children replaces any earlier list, and dropdown true marks
                            // the parent as having a submenu.
                            menuDefinitions[parentIndexInList].children = childrenFromLevelDown;
                            menuDefinitions[parentIndexInList].dropdown = true;
                        }
                    }
                    lowestLevel = lowestLevel - 1;
                }

                // Only top-level rows leave the method; deeper rows survive only inside their
                // parents' children lists.
                menuDefinitions = menuDefinitions.Where(x => x.level == 1).OrderBy(x => x.RowNumber).ToList();

                // The page count uses top-level items only. For example, 7 items with pageSize 3
                // give 2.33, rounded up to 3 pages; 0 items give 0, which becomes 1 page.
                double total = (double)menuDefinitions.Count() / (double)pageSize;
                pages = total < 1 ? 1 : (int)Math.Ceiling(total);

                // Only the public call is paged, and a pageSize of exactly 100000 turns slicing
                // off. Role-filtered calls return every top-level item but still report the page
                // count.
                if (isPublic && pageSize != 100000)
                {
                    if (page > 1)
                    {
                        // Page numbers start at 1; page 2 with pageSize 3 skips the first 3 items,
                        // and page 1 or below skips nothing.
                        menuDefinitions = menuDefinitions.Skip((page - 1) * pageSize).ToList();
                    }

                    // The list is already top-level and ordered by RowNumber, so this step only
                    // takes pageSize items.
                    menuDefinitions = menuDefinitions.Where(x => x.level == 1).OrderBy(x => x.RowNumber).Take(pageSize).ToList();
                }

                return OperationResult<object>.Success(new
                {
                    menus = menuDefinitions,
                    pages = pages,
                });
            }
            catch (Exception ex)
            {
                return OperationResult<object>.Exception(ex);
            }
        }

        /// <summary>
        /// Returns the edit-form view of one button, with flags turned into 0 or 1, and null when
        /// no row matches.
        /// </summary>
        public OperationResult<object> GetSingleMenuDefinition(Guid id)
        {
            try
            {
                // The children flag is true only when more than one row names this id as its
                // parent. A top-level row counts itself, so with one real child the count is 2 and
                // the flag is true; with none the count is 1 and the flag is false.
                var item = new
                {
                    children = (db.tbl_MenuDefinition.Where(x => x.ParentGUID == id.ToString()).Count() > 1 ? 1 : 0) == 1,
                    assignedToRoles = db.tbl_MenuDefinitionToRole.Where(x => x.DefinitionID == id.ToString().ToUpper()).Select(x => x.RoleId).Distinct().ToList()
                };

                // pageType is 1 when the URL is null or contains a dot. menuType is 1 for a
                // self-parented, top-level row, whose parentGUID is then sent as null. isHidden is
                // inverted, giving 1 for a visible row, and page repeats the URL.
                var res = db.tbl_MenuDefinition.Where(x => x.Id == id.ToString()).Select(x =>
                new
                {
                    id = x.Id,
                    pageType = x.URL == null || x.URL.Contains(".") ? 1 : 0,
                    menuType = x.Id == x.ParentGUID ? 1 : 0,
                    parentGUID = x.Id == x.ParentGUID ? null : x.ParentGUID,
                    menuLabel = x.MenuLabel,
                    url = x.URL,
                    isHidden = x.IsHidden ? 0 : 1,
                    page = x.URL,
                    is_Active = x.Is_Active ? 1 : 0,
                    children = item.children,
                    rowNumber = x.RowNumber,
                    assignedToRoles = item.assignedToRoles
                }).FirstOrDefault();

                return OperationResult<object>.Success(res);
            }
            catch (Exception ex)
            {
                return OperationResult<object>.Exception(ex);
            }
        }

        /// <summary>
        /// Creates or updates a content page. Integrity checks throw and come back as an Exception
        /// result, validation errors come back as an Error result, and otherwise the row and its
        /// new attachment links are saved in a single SaveChanges.
        /// </summary>
        public OperationResult<MenuDefinition> SubmitPage(MenuDefinition page)
        {
            try
            {
                // DataIntegrityCheck runs first, so a bad id or parent id is reported before any
                // database lookup in Validate.
                DataIntegrityCheck(page);
                var valid = Validate(page);

                if (valid.Type == ResultType.Success)
                {
                    // page.Id.ToString() gives lower case; the comparison ignores case, so this
                    // lookup also matches the Id stored in capitals.
                    var menu = db.tbl_MenuDefinition.FirstOrDefault(x => x.Id == page.Id.ToString());

                    if (menu == null)
                    {
                        // The new row's fields come from the AutoMapper profile for
                        // MenuDefinition; UploadedFiles are turned into link rows by hand below.
                        var newMenu = _mapper.Map<tbl_MenuDefinition>(page);

                        // Each entry must parse as a Guid. A malformed entry throws
                        // FormatException, the catch turns it into an Exception result, and
                        // nothing is saved.
                        foreach (var item in page.UploadedFiles)
                        {
                            tbl_MenuDefinitionAttachment temp = new tbl_MenuDefinitionAttachment
                            {
                                GUID = Guid.NewGuid(),
                                MenuDefinitionGUID = page.Id.ToString(),
                                AttachedDocumentGUID = Guid.Parse(item),
                            };

                            newMenu.tbl_MenuDefinitionAttachment.Add(temp);
                        }

                        db.tbl_MenuDefinition.Add(newMenu);
                    }
                    else
                    {
                        // Only files not already linked are added. Files linked before but missing
                        // from UploadedFiles stay linked; DeletePageFile is what removes them.
                        var alreadyExistingFiles = db.tbl_MenuDefinitionAttachment.Where(x => x.MenuDefinitionGUID == page.Id.ToString()).Select(x => x.AttachedDocumentGUID).ToList();
                        foreach (var item in page.UploadedFiles)
                        {
                            // The membership test compares parsed Guid values, so a file id sent
                            // in a different letter case still counts as already linked.
                            if (alreadyExistingFiles.IndexOf(Guid.Parse(item)) == -1)
                            {
                                tbl_MenuDefinitionAttachment temp = new tbl_MenuDefinitionAttachment
                                {
                                    GUID = Guid.NewGuid(),
                                    MenuDefinitionGUID = page.Id.ToString(),
                                    AttachedDocumentGUID = Guid.Parse(item),
                                };
                                menu.tbl_MenuDefinitionAttachment.Add(temp);
                            }
                        }

                        // An updated page is always stored hidden and as a non-system row. That
                        // keeps it out of the menu queries that require IsHidden false, while
                        // AllPages, which lists IsSystemPage false rows, and the hidden-page
                        // lookup in the menu methods can still find it.
                        menu.MenuLabel = page.MenuLabel;
                        menu.PageHeader = page.PageHeader;
                        menu.IsHidden = true;
                        menu.URL = page.URL;
                        menu.Is_Active = page.Is_Active;
                        menu.HTMLContent = page.HTMLContent;
                        menu.LastModificationUTC = DateTime.UtcNow;
                        menu.IsSystemPage = false;
                    }
                    db.SaveChanges();
                    return OperationResult<MenuDefinition>.Success(page, "Успешен запис");
                }
                else
                {
                    return valid;
                }
            }
            catch (Exception ex)
            {
                return OperationResult<MenuDefinition>.Exception(ex);
            }
        }
        /// <summary>
        /// Removes one file from a page: the document, its content row and the link row. It then
        /// reloads the page and the remaining file ids so the caller can refresh.
        /// </summary>
        public OperationResult<MenuDefinition> DeletePageFile(Guid pageGuid, Guid attachmentGuid)
        {
            try
            {
                var page = db.tbl_MenuDefinition.FirstOrDefault(x => x.Id == pageGuid.ToString());
                if (page == null)
                {
                    return OperationResult<MenuDefinition>.Error("Възникна грешка");
                }

                // The list is fetched with ToList before the loop, so removing link rows inside it
                // does not disturb the enumeration.
                foreach (var file in db.tbl_MenuDefinitionAttachment.Where(x => x.MenuDefinitionGUID == pageGuid.ToString()).ToList())
                {
                    // Both ids are lower-cased strings, so the match ignores letter case.
                    if (file.AttachedDocumentGUID.ToString().ToLower() == attachmentGuid.ToString().ToLower())
                    {
                        var fileToDelete = db.tbl_AttachedDocument.Where(x => x.GUID == file.AttachedDocumentGUID).FirstOrDefault();

                        // Returning here comes before SaveChanges, so any removal already marked
                        // in this call is not stored.
                        if (fileToDelete == null)
                        {
                            return OperationResult<MenuDefinition>.Error("Не е намерен посоченият от Вас файл.");
                        }

                        db.tbl_AttachedDocument.Remove(fileToDelete);

                        // Document content shares its GUID with the document row; a missing
                        // content row is skipped rather than treated as an error.
                        var fileContent = db.tbl_AttachedDocumentContent.Where(x => x.GUID == file.AttachedDocumentGUID).FirstOrDefault();
                        if (fileContent != null)
                        {
                            db.tbl_AttachedDocumentContent.Remove(fileContent);
                        }

                        var menuDefinitionAttachment = db.tbl_MenuDefinitionAttachment.Where(x => x.GUID == file.GUID).FirstOrDefault();
                        if (menuDefinitionAttachment != null)
                        {
                            db.tbl_MenuDefinitionAttachment.Remove(menuDefinitionAttachment);
                        }
                    }
                }

                // A single save commits every removal; when no link matches attachmentGuid,
                // nothing is removed and the page comes back unchanged.
                db.SaveChanges();

                var newPage = db.tbl_MenuDefinition.FirstOrDefault(x => x.Id == pageGuid.ToString());
                var model = _mapper.Map<MenuDefinition>(newPage);
                model.UploadedFiles = db.tbl_MenuDefinitionAttachment.Where(x => x.MenuDefinitionGUID == pageGuid.ToString()).ToList().Select(x => x.AttachedDocumentGUID.ToString()).ToList();

                return OperationResult<MenuDefinition>.Success(model, "Успешено изтрихте файла");
            }
            catch (Exception ex)
            {
                return OperationResult<MenuDefinition>.Exception(ex);
            }
        }

        /// <summary>
        /// Loads one page for editing. An empty or unknown id throws BusinessException, which the
        /// catch turns into an Exception result.
        /// </summary>
        public OperationResult<MenuDefinition> GetPageData(Guid pageGuid)
        {
            try
            {
                if (pageGuid == Guid.Empty)
                {
                    throw new BusinessException("Невалиден уникален идентификатор");
                }

                var selectedPage = db.tbl_MenuDefinition.FirstOrDefault(x => x.Id == pageGuid.ToString());
                if (selectedPage == null)
                {
                    throw new BusinessException("Несъществуваща страница");
                }
                var model = _mapper.Map<MenuDefinition>(selectedPage);
                model.UploadedFiles = db.tbl_MenuDefinitionAttachment.Where(x => x.MenuDefinitionGUID == pageGuid.ToString()).ToList().Select(x => x.AttachedDocumentGUID.ToString()).ToList();

                return OperationResult<MenuDefinition>.Success(model);
            }
            catch (Exception ex)
            {
                return OperationResult<MenuDefinition>.Exception(ex);
            }
        }

        /// <summary>
        /// Finds a public page by URL. A trailing GUID segment is cut off first, so an item address
        /// under a page resolves to that page; pageGuid is parsed but not used again.
        /// </summary>
        public OperationResult<MenuPublicDefinition> GetPublicPageData(string url)
        {
            try
            {
                var pageGuid = Guid.Empty;
                if (string.IsNullOrEmpty(url))
                {
                    throw new BusinessException("Невалиден уникален идентификатор");
                }

                var searchURL = url;

                // For example, "/news/<guid>" splits into "", "news" and the GUID, and joining all
                // but the last part gives "/news". A URL of "/" splits into two empty parts and
                // stays "/".
                var temp = url.Split('/');
                if (Guid.TryParse(temp.Last(), out pageGuid))
                {
                    searchURL = string.Join("/", temp.Take(temp.Length - 1));
                }

                // The URL match ignores case and needs a non-null PageHeader. Validate requires a
                // header on saved pages, so menu rows with no page content are not matched.
                var selectedPage = db.tbl_MenuDefinition.FirstOrDefault(x => x.URL.ToLower() == searchURL.ToLower() && x.PageHeader != null);

                if (selectedPage == null)
                {
                    throw new BusinessException("Несъществуваща страница");
                }
                var model = _mapper.Map<MenuPublicDefinition>(selectedPage);

                return OperationResult<MenuPublicDefinition>.Success(model);
            }
            catch (Exception ex)
            {
                return OperationResult<MenuPublicDefinition>.Exception(ex);
            }
        }
        /// <summary>
        /// Lists content pages, which SubmitPage stores with IsSystemPage false, in RowNumber
        /// order. Mapping runs in memory after ToList.
        /// </summary>
        public OperationResult<List<MenuDefinition>> AllPages()
        {
            try
            {
                var response = db.tbl_MenuDefinition.Where(x => x.IsSystemPage == false).OrderBy(x => x.RowNumber).ToList().Select(x => _mapper.Map<MenuDefinition>(x)).ToList();
                return OperationResult<List<MenuDefinition>>.Success(response);
            }
            catch (Exception ex)
            {
                return OperationResult<List<MenuDefinition>>.Exception(ex);
            }
        }

        /// <summary>
        /// Throws on an empty page id or a ParentGUID that does not parse or parses to Guid.Empty.
        /// A null ParentGUID fails the parse, so every submitted page must name a parent.
        /// </summary>
        private void DataIntegrityCheck(MenuDefinition page)
        {
            if (page.Id == Guid.Empty)
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }

            Guid temp;
            // TryParse accepts the usual Guid formats, with or without braces or dashes, in any
            // letter case.
            if(!Guid.TryParse(page.ParentGUID, out temp))
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }

            if (temp == Guid.Empty)
            {
                throw new BusinessException("Невалиден уникален идентификатор");
            }
        }
        /// <summary>
        /// Collects every message rather than stopping at the first, and returns them together in
        /// one Error result with the list attached.
        /// </summary>
        private OperationResult<MenuDefinition> Validate(MenuDefinition page)
        {
            var errors = new List<string>();
            if (string.IsNullOrEmpty(page.PageHeader))
            {
                errors.Add("Въведете име на страницата");
            }
            if (string.IsNullOrEmpty(page.URL))
            {
                errors.Add("Въведете адрес на страницата");
            }

            // The URL match ignores case, so "/About" and "/about" count as the same address.
            var urlExists = db.tbl_MenuDefinition.FirstOrDefault(x => x.URL.ToLower() == page.URL.ToLower());
            if (urlExists != null)
            {
                // A match with this page's own id is an update of the same page and is allowed;
                // any other id means the URL is already taken.
                if(page.Id.ToString().ToLower() != urlExists.Id.ToString().ToLower())
                {
                    errors.Add("Съществува страница със същия URL");
                }
            }

            if (errors.Any())
            {
                return OperationResult<MenuDefinition>.Error("Невалидни данни", errors);
            }

            return OperationResult<MenuDefinition>.Success();
        }
        #endregion

        #region menu
        /// <summary>
        /// Adds a menu button with a new upper-case id, a computed row number and its role links.
        /// Every button is stored as a visible, globally visible, system row; only the level,
        /// parent and URL depend on MenuType and PageType.
        /// </summary>
        public OperationResult<bool> CreateMenuDefinition(MenuDefinition model)
        {
            try
            {
                var newItem = Guid.NewGuid().ToString().ToUpper();
                var tempDef = new tbl_MenuDefinition();

                // Siblings are shifted and saved inside the helper before the new row exists, so
                // those shifts stay stored even if a later step here fails. A null RowNumber makes
                // the cast throw before anything is changed.
                var rowNumber = ReorderMenuDefinitionsAndReturnRowNumberForCreate((int)model.RowNumber, model.ParentGUID);

                tempDef.Id = newItem;

                // PageType true means model.Page names a page rather than a free URL.
                if (model.PageType)
                {
                    string route = "/ContentManagement/Pages/GetPage/";
                    // When a hidden content page has exactly that URL, the button points to the
                    // route plus the page URL; otherwise model.Page is used as given. Two hidden
                    // pages with the same URL make SingleOrDefault throw.
                    var page = db.tbl_MenuDefinition.SingleOrDefault(x => x.URL == model.Page && x.IsHidden == true);
                    // A top-level button is its own parent at Level 1; that self-reference is what
                    // GetSingleMenuDefinition and DeleteMenuDefinition use to recognise it.
                    if (model.MenuType)
                    {
                        tempDef.MenuLabel = model.MenuLabel;
                        tempDef.Level = 1;
                        tempDef.ParentGUID = tempDef.Id;
                        tempDef.Is_Active = model.Is_Active;
                        tempDef.URL = page == null ? model.Page : route + model.Page;
                        tempDef.IsHidden = false;
                        tempDef.IsGloballyVisible = true;
                        tempDef.RowNumber = rowNumber;
                        tempDef.IsSystemPage = true;
                    }
                    else
                    {
                        // A missing parent leaves parent null, and the next line throws, which is
                        // returned as an Exception result.
                        var parent = db.tbl_MenuDefinition.Where(x => x.Id == model.ParentGUID).FirstOrDefault();
                        // Adding a child resets the parent's URL to "/" and makes it visible, and
                        // this change is saved with the new row.
                        parent.URL = "/";
                        parent.IsHidden = false;
                        tempDef.MenuLabel = model.MenuLabel;
                        tempDef.Level = parent.Level + 1;
                        tempDef.ParentGUID = parent.Id;
                        tempDef.Is_Active = model.Is_Active;
                        tempDef.URL = page == null ? model.Page : route + model.Page;
                        tempDef.IsHidden = false;
                        tempDef.IsGloballyVisible = true;
                        tempDef.RowNumber = rowNumber;
                        tempDef.IsSystemPage = true;
                    }
                }
                else
                {
                    if (model.MenuType)
                    {
                        tempDef.MenuLabel = model.MenuLabel;
                        tempDef.Level = 1;
                        tempDef.ParentGUID = tempDef.Id;
                        tempDef.Is_Active = model.Is_Active;
                        tempDef.URL = model.URL;
                        tempDef.IsHidden = false;
                        tempDef.IsGloballyVisible = true;
                        tempDef.RowNumber = rowNumber;
                        tempDef.IsSystemPage = true;
                    }
                    else
                    {
                        var parent = db.tbl_MenuDefinition.Where(x => x.Id == model.ParentGUID).FirstOrDefault();
                        parent.URL = "/";
                        parent.IsHidden = false;
                        tempDef.MenuLabel = model.MenuLabel;
                        tempDef.Level = parent.Level + 1;
                        tempDef.ParentGUID = parent.Id;
                        tempDef.Is_Active = model.Is_Active;
                        tempDef.URL = model.URL;
                        tempDef.IsHidden = false;
                        tempDef.IsGloballyVisible = true;
                        tempDef.RowNumber = rowNumber;
                        tempDef.IsSystemPage = true;
                    }
                }
                db.tbl_MenuDefinition.Add(tempDef);

                // AssignedToRoles must not be null; each role id adds one link, and duplicate ids
                // add duplicate links.
                foreach (var item in model.AssignedToRoles)
                {
                    db.tbl_MenuDefinitionToRole.Add(new tbl_MenuDefinitionToRole { DefinitionID = tempDef.Id, RoleId = item });
                }

                db.SaveChanges();

                return OperationResult<bool>.Success("Успешено създаден бутон!");
            }
            catch (Exception ex)
            {
                return OperationResult<bool>.Exception(ex);
            }
        }
        /// <summary>
        /// Deletes a button and its role links. For a top-level button, every row that names it as
        /// parent, itself included, is deleted; for a deeper button only that row is deleted, and
        /// its own children are not touched.
        /// </summary>
        public OperationResult<bool> DeleteMenuDefinition(string id)
        {
            try
            {
                IQueryable<tbl_MenuDefinition> temp = null;
                tbl_MenuDefinition single = null;
                // The id is upper-cased to match stored ids. An unknown id or a null Level throws
                // here, before anything is removed.
                if (db.tbl_MenuDefinition.Where(x => x.Id == id.ToUpper()).FirstOrDefault().Level.Value == 1)
                {
                    // A top-level row is its own parent, so this query returns the button and its
                    // direct children together.
                    temp = db.tbl_MenuDefinition.Where(x => x.ParentGUID == id.ToUpper());
                    db.tbl_MenuDefinition.RemoveRange(temp);
                    foreach (var item in temp)
                    {
                        db.tbl_MenuDefinitionToRole.RemoveRange(item.tbl_MenuDefinitionToRole);
                    }
                }
                else
                {
                    // Only the single row and its role links are removed here.
                    single = db.tbl_MenuDefinition.Where(x => x.Id == id.ToUpper()).FirstOrDefault();
                    db.tbl_MenuDefinition.Remove(single);
                    db.tbl_MenuDefinitionToRole.RemoveRange(single.tbl_MenuDefinitionToRole);
                }


                db.SaveChanges();

                return OperationResult<bool>.Success("Успешено изтрит бутон!");
            }
            catch (Exception ex)
            {
                return OperationResult<bool>.Exception(ex);
            }
        }
        /// <summary>
        /// Edits a button's label, level, parent, URL, state and row number, then brings its role
        /// links in line with AssignedToRoles. Rows are looked up by the upper-cased model id.
        /// </summary>
        public OperationResult<bool> UpdateMenuDefinition(MenuDefinition model)
        {
            try
            {
                var item = db.tbl_MenuDefinition.Where(x => x.Id == model.Id.ToString().ToUpper()).FirstOrDefault();

                // The new row number is worked out, and siblings shifted and saved, before the row
                // is changed. An unknown id or a null RowNumber throws inside the helper.
                var rowNumber = ReorderMenuDefinitionsAndReturnRowNumberForUpdate(model.RowNumber.Value, model.ParentGUID, model.Id.ToString().ToUpper());

                var assignedRoleFromInput = model.AssignedToRoles;
                var assignedRoleFromDb = new List<string>();

                // These branches mirror CreateMenuDefinition, except that the parent's URL and
                // visibility are left alone, and IsGloballyVisible and IsSystemPage are not
                // changed.
                if (!model.PageType)
                {
                    if (model.MenuType)
                    {
                        item.MenuLabel = model.MenuLabel;
                        item.Level = 1;
                        item.ParentGUID = item.Id.ToUpper();
                        item.Is_Active = model.Is_Active;
                        item.URL = model.URL;
                        item.IsHidden = false;
                        item.RowNumber = rowNumber;
                    }
                    else
                    {
                        var parent = db.tbl_MenuDefinition.Where(x => x.Id == model.ParentGUID).FirstOrDefault();
                        item.MenuLabel = model.MenuLabel;
                        item.Level = parent.Level + 1;
                        item.ParentGUID = parent.Id;
                        item.Is_Active = model.Is_Active;
                        item.URL = model.URL;
                        item.IsHidden = false;
                        item.RowNumber = rowNumber;
                    }
                }
                else
                {
                    string route = "/ContentManagement/Pages/GetPage/";
                    // Same page lookup as in create: a hidden content page with URL model.Page
                    // gets the route prefix.
                    var page = db.tbl_MenuDefinition.SingleOrDefault(x => x.URL == model.Page && x.IsHidden == true);
                    if (model.MenuType)
                    {
                        item.MenuLabel = model.MenuLabel;
                        item.Level = 1;
                        item.ParentGUID = model.Id.ToString().ToUpper();
                        item.Is_Active = model.Is_Active;
                        item.URL = page == null ? model.Page : route + model.Page;
                        item.IsHidden = false;
                        item.RowNumber = rowNumber;
                    }
                    else
                    {
                        var parent = db.tbl_MenuDefinition.Where(x => x.Id == model.ParentGUID).FirstOrDefault();
                        item.MenuLabel = model.MenuLabel;
                        item.Level = parent.Level + 1;
                        item.ParentGUID = parent.Id;
                        item.Is_Active = model.Is_Active;
                        item.URL = page == null ? model.Page : route + model.Page;
                        item.IsHidden = false;
                        item.RowNumber = rowNumber;
                    }
                }

                // A top-level button shares one role set with its direct children; a deeper
                // button's roles are synced only on itself.
                if (model.MenuType)
                {
                    // The group holds the button itself, through its self-reference, and its
                    // direct children, but not deeper rows.
                    var ParentDefinitionWithChildren = db.tbl_MenuDefinition.Where(x => x.ParentGUID == model.Id.ToString().ToUpper()).Select(x => x.Id).ToList();
                    var toBeOmited = db.tbl_MenuDefinitionToRole.Where(x => ParentDefinitionWithChildren.Contains(x.DefinitionID) && !assignedRoleFromInput.Contains(x.RoleId)).ToList();
                    db.tbl_MenuDefinitionToRole.RemoveRange(toBeOmited);

                    // This reads the database, so links marked for removal above still count, but
                    // those are roles not in the input and do not change the result below.
                    assignedRoleFromDb = db.tbl_MenuDefinitionToRole.Where(x => ParentDefinitionWithChildren.Contains(x.DefinitionID)).Select(x => x.RoleId).Distinct().ToList();

                    // A role already linked to any member of the group counts as present and is
                    // not added to the rest. For example, with input A and B, and A linked only on
                    // the parent, B is added to the parent and each child while A is left as it
                    // is.
                    var missingFromDbInput = assignedRoleFromInput.Where(x => !assignedRoleFromDb.Contains(x)).ToList();

                    foreach (var role in missingFromDbInput)
                    {
                        foreach (var innerItem in ParentDefinitionWithChildren)
                        {
                            db.tbl_MenuDefinitionToRole.Add(new tbl_MenuDefinitionToRole { DefinitionID = innerItem, RoleId = role });
                        }
                    }
                }
                else
                {
                    // Sync for a single row: links whose role is not in the input are removed and
                    // input roles not yet linked are added, so the final set equals the input.
                    assignedRoleFromDb = db.tbl_MenuDefinitionToRole.Where(x => x.DefinitionID == model.Id.ToString().ToUpper()).Select(x => x.RoleId).Distinct().ToList();

                    var toBeOmitted = db.tbl_MenuDefinitionToRole.Where(x => x.DefinitionID == model.Id.ToString().ToUpper() && !assignedRoleFromInput.Contains(x.RoleId)).ToList();
                    db.tbl_MenuDefinitionToRole.RemoveRange(toBeOmitted);

                    var missingFromDbInput = assignedRoleFromInput.Where(x => !assignedRoleFromDb.Contains(x)).ToList();

                    foreach (var role in missingFromDbInput)
                    {
                        db.tbl_MenuDefinitionToRole.Add(new tbl_MenuDefinitionToRole { DefinitionID = model.Id.ToString().ToUpper(), RoleId = role });
                    }
                }

                db.SaveChanges();

                return OperationResult<bool>.Success("Успешено запазени промени на бутон!");
            }
            catch (Exception ex)
            {
                return OperationResult<bool>.Exception(ex);
            }
        }
        /// <summary>
        /// Offers every globally visible row, hidden and inactive ones included, with its URL as
        /// the value.
        /// </summary>
        public OperationResult<object[]> GetSubMenuDefinitionsDropdown()
        {
            try
            {
                var t = (from x in db.tbl_MenuDefinition
                         where x.IsGloballyVisible == true
                         select new
                         {
                             value = x.URL,
                             text = x.MenuLabel
                         }).ToArray();
                return OperationResult<object[]>.Success(t);
            }
            catch (Exception ex)
            {
                return OperationResult<object[]>.Exception(ex);
            }
        }
        /// <summary>
        /// Offers visible top-level buttons with their id as the value, the form
        /// CreateMenuDefinition expects in ParentGUID.
        /// </summary>
        public OperationResult<object[]> GetMainMenuDefinitionsDropdown()
        {
            try
            {
                var t = (from x in db.tbl_MenuDefinition
                         where x.Level == 1 && x.IsGloballyVisible == true && x.IsHidden == false
                         select new
                         {
                             value = x.Id,
                             text = x.MenuLabel
                         }).ToArray();
                return OperationResult<object[]>.Success(t);
            }
            catch (Exception ex)
            {
                return OperationResult<object[]>.Exception(ex);
            }
        }
        #endregion

        #region Services

        /// <summary>
        /// IsArchived != true also keeps rows whose flag is null; results are sorted by name and
        /// mapped in memory.
        /// </summary>
        public OperationResult<List<ServicesViewModel>> GetServices()
        {
            try
            {
                var servicesList = db.tbl_ContentManagementServices.Where(x => x.IsArchived != true).OrderBy(x => x.Name).ToList()
                    .Select(x => _mapper.Map<ServicesViewModel>(x)).ToList();

                return OperationResult<List<ServicesViewModel>>.Success(servicesList);
            }
            catch (Exception ex)
            {
                return OperationResult<List<ServicesViewModel>>.Exception(ex);
            }
        }

        /// <summary>
        /// Unlike GetServices, this needs IsArchived to be exactly false, so a null flag counts as
        /// not found. The bare Exception below carries no message.
        /// </summary>
        public OperationResult<ServicesViewModel> GetServiceDetails(Guid id)
        {
            try
            {
                var selectedService = db.tbl_ContentManagementServices.Where(x => x.GUID == id && x.IsArchived == false).ToList()
                     .Select(x => _mapper.Map<ServicesViewModel>(x)).FirstOrDefault();


                if (selectedService == null)
                    throw new Exception();


                return OperationResult<ServicesViewModel>.Success(selectedService);
            }
            catch (Exception ex)
            {
                return OperationResult<ServicesViewModel>.Exception(ex);
            }
        }

        /// <summary>
        /// Saves a new name, content and file set for a service, and records the old values in a
        /// revision row keyed by the service's pre-drawn NextGUID. Any failure, validation errors
        /// aside, returns the same generic error and drops the exception.
        /// </summary>
        public OperationResult<Guid> ArchiveAndUpdateService(ServicesViewModel model)
        {
            try
            {
                var serviceDB = db.tbl_ContentManagementServices.FirstOrDefault(x => x.GUID == model.GUID);

                if (serviceDB == null)
                {
                    throw new BusinessException("Невалиден уникален идентификатор");
                }

                if (string.IsNullOrWhiteSpace(model.Name))
                    return OperationResult<Guid>.Error("Въведете име");

                if (string.IsNullOrWhiteSpace(model.HTMLContent))
                    return OperationResult<Guid>.Error("Въведете съдържание");


                // attachments stays a query. RemoveRange only marks the rows, and the query is run
                // again when the revision is built, before SaveChanges, so the revision still
                // lists the old file ids.
                var attachments = db.tbl_ContentManagementServicesAttachment.Where(x => x.ServiceGUID == serviceDB.GUID);
                db.tbl_ContentManagementServicesAttachment.RemoveRange(attachments);
                // The file set is replaced as a whole: every old link is removed and one link is
                // added for each id in model.Files.
                foreach (var item in model.Files)
                {
                    var newAttachment = new tbl_ContentManagementServicesAttachment
                    {
                        GUID = Guid.NewGuid(),
                        ServiceGUID = serviceDB.GUID,
                        AttachedDocumentGUID = item
                    };
                    db.tbl_ContentManagementServicesAttachment.Add(newAttachment);
                }

                // Each service has one identifier row whose NextGUID is the id its next revision
                // will get. A service without that row makes guid null and the revision below
                // throws.
                var guid = db.tbl_ServiceUniqueIdentifier.FirstOrDefault(x => x.ContentServiceGUID == model.GUID);

                // PreviousAttachedDocuments joins the old ids with ", ", so three files give "a,
                // b, c", and null old content is stored as an empty string.
                var revision = new tbl_ContentManagementServicesRevision
                {
                    GUID = guid.NextGUID,
                    ContentManagementServicesGUID = serviceDB.GUID,
                    PreviousName = serviceDB.Name,
                    PreviousHTMLContent = string.IsNullOrWhiteSpace(serviceDB.HTMLContent) ? "" : serviceDB.HTMLContent,
                    Timestamp = DateTime.UtcNow,
                    UserId = CustomAppContext.Current.UserId,
                    PreviousAttachedDocuments = string.Join(", ", attachments.Select(x => x.AttachedDocumentGUID.ToString()).ToList())
                };
                db.tbl_ContentManagementServicesRevision.Add(revision);

                serviceDB.Name = model.Name;
                serviceDB.HTMLContent = model.HTMLContent;
                serviceDB.LastModified = DateTime.UtcNow;
                serviceDB.UserId = CustomAppContext.Current.UserId;
                // A fresh NextGUID is drawn after use, so each revision id is used once, and a
                // GUID handed out earlier names the revision holding the text that was current
                // when it was handed out.
                guid.NextGUID = Guid.NewGuid();

                db.SaveChanges();
                return OperationResult<Guid>.Success(model.GUID, "Успешно запазени промени");
            }
            catch (Exception ex)
            {
                return OperationResult<Guid>.Error("Грешка при записване на услуга.");
            }
        }

        /// <summary>
        /// Returns the current privacy declaration together with the service's pending NextGUID. A
        /// caller who stores that GUID can later load this exact text through
        /// GetMediatorsSignedPrivacyStatement, even after the text changes.
        /// </summary>
        public OperationResult<PrivacyDeclarationVM> GetMediatorsPrivacyStatement()
        {
            try
            {
                // A missing identifier row or service makes this or the model below throw, which
                // comes back as an Exception result.
                var guid = db.tbl_ServiceUniqueIdentifier.FirstOrDefault(x => x.ContentServiceGUID == BussinessNomenclatures.eContentManagementService.MediatorPrivacyDeclaration).NextGUID;
                var dbService =  db.tbl_ContentManagementServices.FirstOrDefault(x => x.GUID == BussinessNomenclatures.eContentManagementService.MediatorPrivacyDeclaration);

                var model = new PrivacyDeclarationVM
                {
                    GUID = guid,
                    PreviousName = dbService.Name,
                    PreviousHTMLContent = dbService.HTMLContent,
                    UserId = dbService.UserId,
                    Timestamp = dbService.LastModified
                };

                return OperationResult<PrivacyDeclarationVM>.Success(model);
            }
            catch (Exception ex)
            {
                return OperationResult<PrivacyDeclarationVM>.Exception(ex);
            }
        }
        /// <summary>
        /// Resolves a stored declaration GUID to the text it stood for. Once the text has been
        /// edited, a revision with that GUID holds the old version; until then no revision exists
        /// and the current service text is the match.
        /// </summary>
        public OperationResult<PrivacyDeclarationVM> GetMediatorsSignedPrivacyStatement(Guid privacyStatementGuid)
        {
            try
            {
                var dbModel = db.tbl_ContentManagementServicesRevision.Where(x => x.GUID == privacyStatementGuid).ToList().Select(x => _mapper.Map<PrivacyDeclarationVM>(x)).FirstOrDefault();
                if(dbModel == null)
                {
                    // This fallback also covers an unknown GUID, which silently gets the current
                    // declaration; the result is Success with null only when the service itself is
                    // missing.
                    dbModel = db.tbl_ContentManagementServices.Where(x => x.GUID == BussinessNomenclatures.eContentManagementService.MediatorPrivacyDeclaration).ToList().Select(x => _mapper.Map<PrivacyDeclarationVM>(x)).FirstOrDefault();
                }
                
                return OperationResult<PrivacyDeclarationVM>.Success(dbModel);
            }
            catch (Exception ex)
            {
                return OperationResult<PrivacyDeclarationVM>.Exception(ex);
            }
        }

        /// <summary>
        /// Unlinks one file from a service by removing only the link row; the attached document
        /// itself stays, unlike in DeletePageFile.
        /// </summary>
        public OperationResult<ServicesViewModel> DeleteServiceFile(Guid serviceGuid, Guid attachmentGuid)
        {
            try
            {
                var serviceDB = db.tbl_ContentManagementServices.FirstOrDefault(x => x.GUID == serviceGuid);

                if (serviceDB == null)
                {
                    throw new BusinessException("Невалиден уникален идентификатор");
                }

                foreach (var file in db.tbl_ContentManagementServicesAttachment.Where(x => x.ServiceGUID == serviceDB.GUID).ToList())
                {
                    if (file.AttachedDocumentGUID.ToString().ToLower() == attachmentGuid.ToString().ToLower())
                    {
                        // The row is fetched again by its own GUID and removed; all matching links
                        // are removed, then saved together below.
                        var menuDefinitionAttachment = db.tbl_ContentManagementServicesAttachment.Where(x => x.GUID == file.GUID).FirstOrDefault();
                        if (menuDefinitionAttachment != null)
                        {
                            db.tbl_ContentManagementServicesAttachment.Remove(menuDefinitionAttachment);
                        }
                    }
                }

                db.SaveChanges();

                // The reload needs IsArchived false, so for an archived or null-flag service the
                // unlink is already saved but the call still returns an Exception result.
                var selectedService = db.tbl_ContentManagementServices.Where(x => x.GUID == serviceDB.GUID && x.IsArchived == false).ToList()
                     .Select(x => _mapper.Map<ServicesViewModel>(x)).FirstOrDefault();

                if (selectedService == null)
                    throw new Exception();


                return OperationResult<ServicesViewModel>.Success(selectedService, "Успешено изтрихте файла");
            }

            catch (Exception ex)
            {
                return OperationResult<ServicesViewModel>.Exception(ex);
            }
        }
        #endregion

        /// <summary>
        /// Picks the row number for a new button and pushes later siblings down to make room.
        /// Siblings are the children of parentGUID, or the visible top-level buttons when there is
        /// no parent.
        /// </summary>
        private int ReorderMenuDefinitionsAndReturnRowNumberForCreate(int inputRowNumber, string parentGUID)
        {
            try
            {
                int rowNumber = 1;
                if (!string.IsNullOrEmpty(parentGUID))
                {
                    // Excluding the parent's own id keeps a self-parented top-level row out of its
                    // children's numbering.
                    var menus = db.tbl_MenuDefinition.Where(x => x.ParentGUID == parentGUID && x.Id != parentGUID).OrderBy(x => x.RowNumber).ToList();

                    // A parent with no children gets row 1, whatever was asked for.
                    if (menus.Count != 0)
                    {
                        // A request past the end is clamped. For example, siblings numbered 1, 2
                        // and 3 with input 7 give 4 and nothing moves.
                        if (inputRowNumber > menus.LastOrDefault().RowNumber)
                        {
                            rowNumber = menus.LastOrDefault().RowNumber.Value + 1;
                        }
                        else
                        {
                            // Otherwise every sibling at or after the requested slot moves down
                            // one. For example, siblings 1, 2 and 3 with input 2 become 1, 3 and
                            // 4, and 2 is returned.
                            foreach (var item in menus.Where(x => x.RowNumber.Value >= inputRowNumber).ToList())
                            {
                                item.RowNumber = item.RowNumber + 1;
                            }

                            db.SaveChanges();

                            rowNumber = inputRowNumber;
                        }
                    }

                    return rowNumber;
                }
                else
                {
                    // The top-level branch has no empty check, so with no visible top-level rows
                    // LastOrDefault is null and reading RowNumber throws.
                    var menus = db.tbl_MenuDefinition.Where(x => x.Level == 1 && x.IsGloballyVisible == true && x.IsHidden == false).OrderBy(x => x.RowNumber).ToList();
                    if (inputRowNumber > menus.LastOrDefault().RowNumber)
                    {
                        rowNumber = menus.LastOrDefault().RowNumber.Value + 1;
                    }
                    else
                    {
                        foreach (var item in menus.Where(x => x.RowNumber.Value >= inputRowNumber).ToList())
                        {
                            item.RowNumber = item.RowNumber + 1;
                        }

                        db.SaveChanges();

                        rowNumber = inputRowNumber;
                    }

                    return rowNumber;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Moves an existing button to a new row number, shifting the siblings in between so the
        /// order stays contiguous, and returns the number to store. The entity's own row is left to
        /// the caller.
        /// </summary>
        private int ReorderMenuDefinitionsAndReturnRowNumberForUpdate(int inputRowNumber, string parentGUID, string entityGuid)
        {
            try
            {
                // An unknown id or a null RowNumber throws here, and nothing has been changed yet.
                var oldRowNumber = (int)db.tbl_MenuDefinition.SingleOrDefault(x => x.Id == entityGuid).RowNumber;
                var newRowNumber = inputRowNumber;
                // No move leaves every row as it is and skips the save.
                if (oldRowNumber == newRowNumber)
                {
                    return oldRowNumber;
                }

                if (!string.IsNullOrEmpty(parentGUID))
                {
                    // Siblings are rows under parentGUID apart from the parent itself; the moved
                    // row is among them only if it already sits under that parent.
                    var currentParentSiblings = db.tbl_MenuDefinition.Where(x => x.ParentGUID == parentGUID && x.Id != parentGUID).OrderBy(x => x.RowNumber).ToList();

                    // With one sibling or none nothing shifts, and the requested number is
                    // returned unchanged.
                    if (currentParentSiblings.Count > 1)
                    {
                        // Moving up frees the target slot by pushing rows in [new, old) down one.
                        // For example, old 4 and new 2 turn rows 2 and 3 into 3 and 4, and 2 is
                        // returned.
                        if (oldRowNumber > newRowNumber)
                        {
                            var definitionsInInterval = currentParentSiblings.Where(x => x.RowNumber < oldRowNumber && x.RowNumber >= newRowNumber).ToList();

                            // On this branch the new number is already below old, so the clamp to
                            // the last sibling's number only matters on the moving-down branch.
                            newRowNumber = inputRowNumber > currentParentSiblings.LastOrDefault().RowNumber ? currentParentSiblings.LastOrDefault().RowNumber.Value : newRowNumber;

                            foreach (var item in definitionsInInterval)
                            {
                                item.RowNumber = item.RowNumber + 1;
                            }
                        }
                        else
                        {
                            // Moving down pulls rows in (old, new] up one. For example, old 2 and
                            // new 4 turn 3 and 4 into 2 and 3. With input 9 and siblings 1 to 5,
                            // rows 3, 4 and 5 become 2, 3 and 4, and the clamp returns 5.
                            var definitionsInInterval = currentParentSiblings.Where(x => x.RowNumber > oldRowNumber && x.RowNumber <= newRowNumber).ToList();

                            newRowNumber = inputRowNumber > currentParentSiblings.LastOrDefault().RowNumber ? currentParentSiblings.LastOrDefault().RowNumber.Value : newRowNumber;

                            foreach (var item in definitionsInInterval)
                            {
                                item.RowNumber = item.RowNumber - 1;
                            }
                        }
                    }
                }
                else
                {
                    // With no parent, the visible top-level list is renumbered with the same two
                    // rules; the moved row is inside it but outside both strict bounds, so it is
                    // never shifted here.
                    var visibleToPublic = db.tbl_MenuDefinition.Where(x => x.Level == 1 && x.IsGloballyVisible == true && x.IsHidden == false).OrderBy(x => x.RowNumber).ToList();

                    if (oldRowNumber > newRowNumber)
                    {
                        var definitionsInInterval = visibleToPublic.Where(x => x.RowNumber < oldRowNumber && x.RowNumber >= newRowNumber).ToList();

                        newRowNumber = inputRowNumber > visibleToPublic.LastOrDefault().RowNumber ? visibleToPublic.LastOrDefault().RowNumber.Value : newRowNumber;

                        foreach (var item in definitionsInInterval)
                        {
                            item.RowNumber = item.RowNumber + 1;
                        }
                    }
                    else
                    {
                        var definitionsInInterval = visibleToPublic.Where(x => x.RowNumber > oldRowNumber && x.RowNumber <= newRowNumber).ToList();


                        newRowNumber = inputRowNumber > visibleToPublic.LastOrDefault().RowNumber ? visibleToPublic.LastOrDefault().RowNumber.Value : newRowNumber;


                        foreach (var item in definitionsInInterval)
                        {
                            item.RowNumber = item.RowNumber - 1;
                        }
                    }
                }
                // The shifted siblings are saved here, before the caller changes the moved row and
                // saves again.
                db.SaveChanges();
                return newRowNumber;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Lists all roles, id and name, for role pickers. Errors are rethrown rather than returned
        /// as a result.
        /// </summary>
        public OperationResult<object[]> GetRolesDropdown()
        {
            try
            {
                var t = (from x in db.AspNetRoles
                         select new
                         {
                             value = x.Id,
                             text = x.Name
                         }).ToArray();
                return OperationResult<object[]>.Success(t);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the HTML of the first row whose URL equals id exactly, letter case included in
        /// the comparison, and null when none matches.
        /// </summary>
        public string GetPage(string id)
        {

            try
            {
                var page = db.tbl_MenuDefinition.Where(x => x.URL == id).Select(x => x.HTMLContent).FirstOrDefault();
                return page;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A missing service gives Success with null data, not an error.
        /// </summary>
        public OperationResult<PublicService> GetPublicServiceContent(Guid serviceGuid)
        {
            try
            {
                var service = db.tbl_ContentManagementServices.Where(x => x.GUID == serviceGuid).ToList().Select(x => _mapper.Map<PublicService>(x)).FirstOrDefault();

                return OperationResult<PublicService>.Success(service);
            }
            catch (Exception ex)
            {
                return OperationResult<PublicService>.Exception(ex);
            }
        }
        /// <summary>
        /// Returns null for a missing service but an empty PublicService when the query or mapping
        /// throws.
        /// </summary>
        public PublicService GetPublicService(Guid serviceGuid)
        {
            try
            {
                var service = db.tbl_ContentManagementServices.Where(x => x.GUID == serviceGuid).ToList().Select(x => _mapper.Map<PublicService>(x)).FirstOrDefault();

                return service;
            }
            catch (Exception ex)
            {
                return new PublicService();
            }
        }

        /// <summary>
        /// Assembles the home page: active sections by name, the three newest items from one fixed
        /// section, and the page stored at "/".
        /// </summary>
        public OperationResult<HomePage> GetHomePageData()
        {
            try
            {
                var sectionsResult = db.nom_Section.Where(x => x.IsActive == true).OrderBy(x => x.Name).ToList()
                        .Select(x => new SectionInfo
                        {
                            Name = x.Name,
                            URL = x.URL
                        }).ToList();

                // The section GUID is compared as a lower-cased string on both sides, so the
                // letter case of the stored value does not matter.
                var latestInformationResult = db.tbl_Information.Where(x => x.SectionGUID.ToString().ToLower() == "2006A41B-6036-4603-B2AF-CFAFC5AD4381".ToLower()).OrderByDescending(x => x.DateCreated).Take(3).ToList()
                        .Select(e => _mapper.Map<Models.ContentManagement.PublicInformationListModel>(e))
                        .ToList();

                // The content is the page whose URL is "/" and which has a header, found by
                // GetPublicPageData.
                var pageContent = GetPublicPageData("/").ResultData;

                var model = new HomePage
                {
                    Sections = sectionsResult,
                    Content = pageContent,
                    LatestArticles = latestInformationResult
                };

                return OperationResult<HomePage>.Success(model);
            }
            catch (Exception ex)
            {
                return OperationResult<HomePage>.Exception(ex);
            }
        }

    }
}
