/*
 * Declares lookups for reference lists such as countries, districts, municipalities, settlements,
 * citizenships, education and languages. Most return Guid-to-name pairs inside an OperationResult,
 * and it also covers main menu items and professional directions.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IMetaDataService
    {
        OperationResult<List<KeyValuePair<Guid, string>>> GetCountries();
        OperationResult<List<KeyValuePair<Guid, string>>> GetDistricts();
        /// <summary>
        /// The parent Guid here and in GetSettlements is nullable, so the signature allows a call
        /// with no parent selected.
        /// </summary>
        OperationResult<List<KeyValuePair<Guid, string>>> GetMunicipalities(Guid? districtGUID);
        OperationResult<List<KeyValuePair<Guid, string>>> GetSettlements(Guid? municipalityGUID);
        /// <summary>
        /// Returns a plain list with no OperationResult, so it has no result wrapper to report a
        /// failure.
        /// </summary>
        List<MainMenuItem> GetMainMenuItems();

        OperationResult<List<KeyValuePair<Guid, string>>> GetCitizenships();
        OperationResult<List<KeyValuePair<Guid, string>>> GetEducationDegrees();
        OperationResult<List<KeyValuePair<Guid, string>>> GetEducationFields();
        OperationResult<List<KeyValuePair<Guid, string>>> GetProfessions();
        OperationResult<List<KeyValuePair<Guid, string>>> GetForeignLanguages();
        OperationResult<List<KeyValuePair<Guid, string>>> GetSpecializations();
        OperationResult<List<ProfessionalDirectionModel>> GetProfessionalDirections();
        /// <summary>
        /// Same signature as in INomenclatureService. The education field Guid is required and not
        /// nullable.
        /// </summary>
        OperationResult<List<KeyValuePair<Guid, string>>> GetProfessionalDirectionsFiltered(Guid educationFieldGUID);
    }
}
