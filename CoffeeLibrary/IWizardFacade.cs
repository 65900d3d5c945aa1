/*
 * Declares what the wizard pages ask of the central server, the local SQL Server and the machine.
 * It covers testing connections and listing branches, creating and checking the local databases,
 * logins and users, and setting up the merge subscription on both sides. It also covers writing
 * and checking the local configuration folder, and reading or renaming the server and machine
 * names. Most members take DatosConexion values rather than open connections, so each call can
 * connect on its own.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace CoffeeLibrary
{
    /// <summary>
    /// Todo lo que las páginas del wizard piden al servidor central, al SQL Server local y a la
    /// máquina.
    /// </summary>
    public interface IWizardFacade
    {
        SqlConnection GetSQLConnection(DatosConexion conexion, bool usarBaseDeDatos);
        Tuple<bool, string> TestConection(DatosConexion conexion, bool usarBaseDeDatos, bool requiereAdministrador);
        /// <summary>
        /// The implementation disposes the connection it is given, so callers pass a new one, such
        /// as one from GetSQLConnection.
        /// </summary>
        List<Sucursal> GetSucursales(SqlConnection connection);

        bool ExistsDataBase(DatosConexion conexion, string nombre);
        void DeleteDataBase(DatosConexion conexion, string nombre);
        void BackupDataBase(DatosConexion conexion, string nombre, string archivo);
        /// <summary>
        /// sucursalID names the branch's partition, and CreateSuscriptionLocal must get the same ID
        /// so its agent finds that partition.
        /// </summary>
        void CreateDatabase(DatosConexion local, DatosConexion servidor, int sucursalID, string publicacion);

        void CreateDatabaseEfactura(DatosConexion local, DatosConexion servidor, string nombre);
        bool ExistConfiguracionEmpresa(DatosConexion local, string nombre);
        void CreateDatosEmpresa(DatosConexion servidor, DatosConexion local, string nombre, string sucursal);

        bool ExistsUser(DatosConexion conexion, string usuario);
        void CreateUser(DatosConexion local, string baseDeDatos, string usuario, string password, string efacturaDB);
        void CreateUserOnServerFromLocalUser(DatosConexion servidor, string usuario);

        bool ExistsPublicationInServer(DatosConexion servidor, string publicacion);
        bool ExistsSubscriptionInServer(DatosConexion servidor, DatosConexion local, string publicacion);
        void CreateSuscriptionInServer(DatosConexion servidor, DatosConexion local, string publicacion, string sucursal);
        bool ExistsSubscriptionLocal(DatosConexion local, string publicacion);
        /// <summary>
        /// sincronizarPorFTP only chooses how the agent pulls the snapshot; the subscription is
        /// created either way.
        /// </summary>
        void CreateSuscriptionLocal(DatosConexion servidor, DatosConexion local, string publicacion, int sucursalID, string sucursal, bool sincronizarPorFTP);
        void StartSyncAgent();

        void CreateLocalConfigurationFolderAndFiles(string carpeta, DatosConexion servidor, DatosConexion local, string publicacion);
        bool ExistsLocalConfigurationFolderAndFiles(string carpeta);

        string GetServerName(DatosConexion local);
        void ChangeServerName(DatosConexion conexion, string nombreActual, string nombreNuevo);
        string GetCurrentMachineName();
        string GetCurrentWindowsUser();
    }
}
