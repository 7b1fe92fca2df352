/*
 * Stores a token string with its creation time, an ExpiresIn count and an IsValid flag. The class
 * itself computes no expiry from these values.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_InternalSystemAccessTokens
    {
        public System.Guid GUID { get; set; }

        public string Token { get; set; }

        public System.DateTime DateCreated { get; set; }

        public int ExpiresIn { get; set; }

        public bool IsValid { get; set; }
    }
}
