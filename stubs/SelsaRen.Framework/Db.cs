// Stands in for the maker's database classes: the connection a server node was opened with.
using Microsoft.Data.SqlClient;

namespace SelsaRen.Common.MsSQL.Db
{
    public class AzureInteractiveOptions
    {
        public string ClientId { get; set; }
        public string RedirectUrl { get; set; }
    }

    public class MsSQLConnectionInfo
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool TrustedConnection { get; set; }
        public SqlAuthenticationMethod AuthenticationMethod { get; set; }
        public AzureInteractiveOptions AzureInteractive { get; } = new AzureInteractiveOptions();
    }
}

namespace SelsaRen.Common.Db
{
    public static class BaseConnection
    {
        public static bool MvoAddinCheck { get; set; }
    }
}
