/*
 * Supplies open SQL Server connections. Each read of GetConnection builds a new connection from
 * one configured string, and the caller owns and disposes it.
 */
using System.Data;
using System.Data.Common;
using System.Configuration;

namespace MediationPortal.RegisterData.Factories
{
    public class ConnectionFactory : IConnectionFactory
    { 
        /// <summary>
        /// Read when the factory is constructed, so a missing "ACLEntities" entry fails at
        /// construction rather than at first use.
        /// </summary>
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["ACLEntities"].ConnectionString;

        public IDbConnection GetConnection
        {
            get
            {
                var connection = DbProviderFactories.GetFactory("System.Data.SqlClient").CreateConnection();
                connection.ConnectionString = connectionString;
                connection.Open();

                return connection;
            }
        }
    }
}
