namespace CoffeeLibrary
{
    /// <summary>
    /// Lo que el usuario ingresa en las páginas del wizard. Plain properties with no change
    /// notice.
    /// </summary>
    public class DatosSuscripcion
    {
        public DatosSuscripcion()
        {
            ConexionServidor = new DatosConexion();
            ConexionLocal = new DatosConexion();
        }

        public DatosConexion ConexionServidor { get; set; }
        public DatosConexion ConexionLocal { get; set; }
        public Sucursal Sucursal { get; set; }
        public string Publicacion { get; set; }
        public string EfacturaDBName { get; set; }
        public string ServidorSucursal { get; set; }
        /// <summary>
        /// The local SQL login that the wizard creates, and its password.
        /// </summary>
        public string Usuario { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// The Windows login (MACHINE\user) created on the central server.
        /// </summary>
        public string UsuarioServidor { get; set; }
        public string Carpeta { get; set; }
        public bool SincronizarPorFTP { get; set; }
    }
}
