/*
 * Contract for anything that hands out an already opened database connection.
 */
using System.Data;

namespace MediationPortal.RegisterData.Factories
{
    public interface IConnectionFactory
    {
        IDbConnection GetConnection { get; }
    }
}
