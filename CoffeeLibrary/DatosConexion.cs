namespace CoffeeLibrary
{
    /// <summary>
    /// Datos para conectarse a un SQL Server: el servidor central o el local de la sucursal.
    /// </summary>
    public class DatosConexion
    {
        public string Servidor { get; set; }
        public string BaseDeDatos { get; set; }
        public string Usuario { get; set; }
        /// <summary>
        /// Empty, not null, until a password is typed: with Windows security none is ever typed
        /// and the server test still reads it.
        /// </summary>
        public string Password { get; set; } = string.Empty;
        public bool SeguridadIntegrada { get; set; }
    }
}
