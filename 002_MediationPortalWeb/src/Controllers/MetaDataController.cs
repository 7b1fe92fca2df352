/*
 * Exposes the lookup lists that forms use, such as countries, districts, municipalities,
 * settlements, education and profession catalogues, as JSON that GET requests may read. Each
 * action forwards to the injected metadata service and returns its result as it is. Municipalities
 * and settlements can be narrowed by a parent Guid, and professional directions by education
 * field.
 */
using System;
using System.Web.Mvc;
using MediationPortal.Services.Services.Interfaces;

namespace MediationPortal.Web.Controllers {

    /// <summary>
    /// Declares the route template api/MetaData/{action}, where the action segment picks the method
    /// by name.
    /// </summary>
    [Route("api/MetaData/{action}")]
    public class MetaDataController : BaseController {
        private readonly IMetaDataService _metadataService;

        /// <summary>
        /// Leaves _metadataService null; every action relies on the injecting constructor.
        /// </summary>
        public MetaDataController() { }

        public MetaDataController(IMetaDataService metaDataService)
        {
            _metadataService = metaDataService;
        }

        public JsonResult GetCountries() {
            return Json(_metadataService.GetCountries(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDistricts() {
            return Json(_metadataService.GetDistricts(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The district is optional: a missing value reaches the service as null, and the service
        /// decides what that returns.
        /// </summary>
        public JsonResult GetMunicipalities(Guid? districtGUID = null) {
            return Json(_metadataService.GetMunicipalities(districtGUID), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same pattern one level down: the municipality Guid narrows settlements and may be null.
        /// </summary>
        public JsonResult GetSettlements(Guid? municipalityGUID = null) {
            return Json(_metadataService.GetSettlements(municipalityGUID), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCitizenships() {
            return Json(_metadataService.GetCitizenships(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEducationDegrees() {
            return Json(_metadataService.GetEducationDegrees(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEducationFields() {
            return Json(_metadataService.GetEducationFields(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetProfessions() {
            return Json(_metadataService.GetProfessions(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetForeignLanguages() {
            return Json(_metadataService.GetForeignLanguages(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetSpecializations() {
            return Json(_metadataService.GetSpecializations(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetProfessionalDirections() {
            return Json(_metadataService.GetProfessionalDirections(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The Guid is not nullable, so a request without educationFieldGUID fails during MVC
        /// parameter binding before the service is called.
        /// </summary>
        public JsonResult GetProfessionalDirectionsFiltered(Guid educationFieldGUID) {
            return Json(_metadataService.GetProfessionalDirectionsFiltered(educationFieldGUID), JsonRequestBehavior.AllowGet);
        }
    }
}
