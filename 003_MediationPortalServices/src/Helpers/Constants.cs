/*
 * Fixed GUID values shared by the services: one named BULGARIA_GUID, and INC_NUM_ keys for the
 * mediator forms, the training organization forms and mediation cases.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static class Constants
    {
        public static readonly Guid BULGARIA_GUID = new Guid("9e215f1e-7812-4123-ac40-4ec0335b1739");
        /// <summary>
        /// A Guid cannot be declared const, so these are static readonly. Each literal is parsed
        /// once, when the class is first used; the register, edit and remove keys for mediators and
        /// for training organizations follow the same three-part pattern.
        /// </summary>
        public static readonly Guid INC_NUM_REGISTER_MEDIATOR_FORM = new Guid("edaa5992-80a1-4fe1-bf16-1665786d8c7d");
        public static readonly Guid INC_NUM_EDIT_MEDIATOR_FORM = new Guid("ca3bfb64-e9b3-4231-bf68-7fc24c38fd95");
        public static readonly Guid INC_NUM_REMOVE_MEDIATOR_FORM = new Guid("70a4d740-0144-4ac4-952e-d2435ec4bfd6");

        public static readonly Guid INC_NUM_REGISTER_TRAINING_ORGANZATION_FORM = new Guid("4eeb49a1-7180-4774-8a6c-6604fe563f19");
        public static readonly Guid INC_NUM_EDIT_TRAINING_ORGANZATION_FORM = new Guid("ce31d482-c42c-420e-9afa-c4b6e104bcfe");
        public static readonly Guid INC_NUM_REMOVE_TRAINING_ORGANZATION_FORM = new Guid("aa97af57-c7ab-46ce-abd2-a78b930d7127");

        public static readonly Guid INC_NUM_MEDIATION_CASE = new Guid("a7ac50d2-e1da-4e67-8e04-8b3ac3f6fd76");
    }
}
