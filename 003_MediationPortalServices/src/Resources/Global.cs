namespace MediationPortal.Services.Resources
{
    /// <summary>
    /// Validation messages shared by the models.
    /// </summary>
    public static class Global
    {
        public static string S1
        {
            get { return "Полето {0} трябва да е най-много {1} символа."; }
        }
    }
}
