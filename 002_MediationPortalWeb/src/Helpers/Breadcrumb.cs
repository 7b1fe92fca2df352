/*
 * Maps eBreadcrumb values to display items for the navigation trail. Set takes the requested
 * values and returns a dictionary from each value to a Breadcrumb with a name, an optional icon
 * class and an optional link. Each private property builds a new Breadcrumb on every access, so
 * callers may change the returned items without affecting later calls.
 */
using System;
using System.Collections.Generic;
using MediationPortal.Services.Helpers;

namespace MediationPortal.Web.Helpers
{
    public class Breadcrumb
    {
        public string Name { get; set; }
        /// <summary>
        /// Holds a CSS icon class string that is used as given. Some entries include the fa or fas
        /// style prefix, some give only the icon name, and several leave it null.
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// Only Example and CollectionCenterMap set this, both to /Home/Index, so every other item
        /// has a null Href.
        /// </summary>
        public string Href { get; set; }

        /// <summary>
        /// Set(Administration, Users) returns two entries: Administration with icon fa-wrench and
        /// Users with fas fa-users, both with a null Href. A call with no arguments returns an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<eBreadcrumb, Breadcrumb> Set(params eBreadcrumb[] breadcrumbs)
        {
            var result = new Dictionary<eBreadcrumb, Breadcrumb>();
            // Passing the same value twice makes Dictionary.Add throw ArgumentException, so each
            // value may appear only once per call.
            foreach (eBreadcrumb ebreadcrumb in breadcrumbs)
            {
                // Each case reads the matching private property, so the item added is a new
                // instance that belongs to this call only.
                switch (ebreadcrumb)
                {
                    case eBreadcrumb.example:
                        result.Add(ebreadcrumb, Example);
                        break;
                    case eBreadcrumb.ReceiveWaste:
                        result.Add(ebreadcrumb, ReceiveWaste);
                        break;
                    case eBreadcrumb.ReceiptProtocol:
                        result.Add(ebreadcrumb, ReceiptProtocol);
                        break;
                    case eBreadcrumb.ReceiptProtocolSearch:
                        result.Add(ebreadcrumb, ReceiptProtocolSearch);
                        break;
                    case eBreadcrumb.ExpediteWaste:
                        result.Add(ebreadcrumb, ExpediteWaste);
                        break;
                    case eBreadcrumb.ExpediteProtocol:
                        result.Add(ebreadcrumb, ExpediteProtocol);
                        break;
                    case eBreadcrumb.ExpediteProtocolSearch:
                        result.Add(ebreadcrumb, ExpediteProtocolSearch);
                        break;
                    case eBreadcrumb.Reporting:
                        result.Add(ebreadcrumb, Reporting);
                        break;
                    case eBreadcrumb.ReportBook:
                        result.Add(ebreadcrumb, ReportBook);
                        break;
                    case eBreadcrumb.Administration:
                        result.Add(ebreadcrumb, Administration);
                        break;
                    case eBreadcrumb.Nomenclature:
                        result.Add(ebreadcrumb, Nomenclature);
                        break;
                    case eBreadcrumb.Users:
                        result.Add(ebreadcrumb, Users);
                        break;
                    case eBreadcrumb.CollectionCenter:
                        result.Add(ebreadcrumb, CollectionCenter);
                        break;
                    case eBreadcrumb.MobileUnits:
                        result.Add(ebreadcrumb, MobileUnits);
                        break;
                    case eBreadcrumb.CollectionCenterMap:
                        result.Add(ebreadcrumb, CollectionCenterMap);
                        break;
                    case eBreadcrumb.Inspection:
                        result.Add(ebreadcrumb, Inspection);
                        break;
                    case eBreadcrumb.AllInspections:
                        result.Add(ebreadcrumb, AllInspections);
                        break;
                    case eBreadcrumb.RoleManagement:
                        result.Add(ebreadcrumb, RoleManagement);
                        break;
                    case eBreadcrumb.MyCollectionCenter:
                        result.Add(ebreadcrumb, MyCollectionCenter);
                        break;
                    case eBreadcrumb.AvailableWasteQuantities:
                        result.Add(ebreadcrumb, AvailableWasteQuantities);
                        break;
                        case eBreadcrumb.AttachedDocuments:
                            result.Add(ebreadcrumb, AttachedDocuments);
                            break;
                        case eBreadcrumb.Control:
                            result.Add(ebreadcrumb, Control);
                            break;
                    // Any enum value without a case fails the whole call with BusinessException
                    // instead of being skipped.
                    default:
                        throw new BusinessException("Undefined breadcrumb");
                }
            }

            // Callers should look items up by key, because the framework does not promise that
            // enumerating a Dictionary follows the argument order.
            return result;
        }

        /// <summary>
        /// The only entry besides CollectionCenterMap that sets all three properties; the example
        /// case maps to it.
        /// </summary>
        private static Breadcrumb Example =>
            new Breadcrumb()
            {
                Name = "Име на навигацията",
                Icon = "fa-sign-in-alt",
                Href = "/Home/Index"
            };

        private static Breadcrumb ReceiveWaste =>
            new Breadcrumb()
            {
                Name = "Приемане на отпадъци",
                Icon = "fa-sign-in-alt"
            };

        /// <summary>
        /// Protocol items carry a name only, so both Icon and Href stay null.
        /// </summary>
        private static Breadcrumb ReceiptProtocol =>
            new Breadcrumb()
            {
                Name = "Протокол за приемане на ОБО"
            };
        /// <summary>
        /// ReceiptProtocolSearch and ExpediteProtocolSearch show identical Name text, so only the
        /// enum key tells them apart in the dictionary.
        /// </summary>
        private static Breadcrumb ReceiptProtocolSearch =>
            new Breadcrumb()
            {
                Name = "Търсене на протокол"
            };

        /// <summary>
        /// Uses fa-sign-out-alt, the counterpart of the sign-in icon on ReceiveWaste.
        /// </summary>
        private static Breadcrumb ExpediteWaste =>
            new Breadcrumb()
            {
                Name = "Предаване на отпадъци",
                Icon = "fa-sign-out-alt"
            };

        private static Breadcrumb ExpediteProtocol =>
            new Breadcrumb()
            {
                Name = "Протокол за предаване на ОБО"
            };

        private static Breadcrumb ExpediteProtocolSearch =>
            new Breadcrumb()
            {
                Name = "Търсене на протокол"
            };

        private static Breadcrumb Reporting =>
            new Breadcrumb()
            {
                Name = "Справки",
                Icon = "fa-list-alt"
            };

        private static Breadcrumb Administration =>
            new Breadcrumb()
            {
                Name = "Администрация",
                Icon = "fa-wrench"
            };
        
        /// <summary>
        /// From here on, every icon includes an explicit style prefix such as fas or fa, unlike the
        /// earlier entries.
        /// </summary>
        private static Breadcrumb Nomenclature =>
            new Breadcrumb()
            {
                Name = "Номенклатури",
                Icon = "fas fa-list"
            };  
        
        private static Breadcrumb Users =>
                new Breadcrumb()
                {
                    Name = "Потребители",
                    Icon = "fas fa-users"
                };       
        
        /// <summary>
        /// CollectionCenter and MyCollectionCenter use the same fas fa-industry icon.
        /// </summary>
        private static Breadcrumb CollectionCenter =>
                new Breadcrumb()
                {
                    Name = "ЦССОБО",
                    Icon = "fas fa-industry"
                };      
        
        private static Breadcrumb MobileUnits =>
                new Breadcrumb()
                {
                    Name = "Мобилни Центрове",
                    Icon = "fas fa-truck"
                };  
        
        /// <summary>
        /// Apart from Example, this is the only item that links anywhere, pointing at /Home/Index.
        /// </summary>
        private static Breadcrumb CollectionCenterMap =>
                new Breadcrumb()
                {
                    Name = "Карта на центровете в България",
                    Href = "/Home/Index",
                    Icon = "fa fa-map"
                };  
        
        private static Breadcrumb Inspection =>
            new Breadcrumb()
            {
                Name = "Проверка",
                Icon = "fas fa-check-double"
            };  
        
        /// <summary>
        /// AllInspections and ReportBook share the fas fa-clipboard-list icon.
        /// </summary>
        private static Breadcrumb AllInspections =>
            new Breadcrumb()
            {
                Name = "Списък на всички проверки",
                Icon = "fas fa-clipboard-list"
            };      
        
        private static Breadcrumb RoleManagement =>
            new Breadcrumb()
            {
                Name = "Управление на роли",
                Icon = "fas fa-user-lock"
            };

        private static Breadcrumb MyCollectionCenter =>
            new Breadcrumb()
            {
                Name = "Моят ЦССОБО",
                Icon = "fas fa-industry"
            };

        private static Breadcrumb AvailableWasteQuantities =>
            new Breadcrumb()
            {
                Name = "Налични ОБО",
                Icon = "fas fa-cubes"
            };

        private static Breadcrumb AttachedDocuments =>
            new Breadcrumb()
            {
                Name = "Управление на роли",
                Icon = "fas fa-file-upload"
            };

        private static Breadcrumb ReportBook =>
            new Breadcrumb()
            {
                Name = "Отчетна книга",
                Icon = "fas fa-clipboard-list"
            };
        /// <summary>
        /// Control is the last case in Set. A new eBreadcrumb member needs both a property like
        /// this and a case in the switch, or Set throws.
        /// </summary>
        private static Breadcrumb Control =>
            new Breadcrumb()
            {
                Name = "Контрол",
                Icon = "fas fa-clipboard-check"
            };
    }
}
