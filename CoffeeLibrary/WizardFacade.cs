/*
 * Carries out the wizard's steps with SqlClient, a Windows service controller and the file system.
 * Most SQL steps go through Ejecutar, which connects on master through GetSQLConnection, switches
 * to a database if one is given, binds values as @p0, @p1, and so on, and returns the first
 * scalar, so every Exists check just tests that result for null. Names that SQL cannot take as
 * parameters are wrapped with QUOTENAME inside dynamic SQL. The replication steps meet through
 * shared values: CreateDatabase adds a partition keyed by the branch ID as text, which
 * CreateSuscriptionLocal later gives the agent as its host name, and both subscription steps
 * identify the subscriber by the local @@SERVERNAME.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml.Serialization;

namespace CoffeeLibrary
{
    /// <summary>
    /// Habla con SQL Server por System.Data.SqlClient. Each call opens and disposes its own
    /// connections, all made by GetSQLConnection.
    /// </summary>
    public class WizardFacade : IWizardFacade
    {
        /// <summary>
        /// CREATE DATABASE takes an identifier, not a variable, so the name is bracketed by
        /// QUOTENAME and run as dynamic SQL; a name like Sucursal 7 becomes [Sucursal 7], and any ]
        /// inside it is doubled.
        /// </summary>
        const string CrearBaseDeDatosSql = "DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@p0); EXEC (@sql);";
        const string CrearUsuarioSql = "DECLARE @sql nvarchar(max) = N'CREATE USER ' + QUOTENAME(@p0) + N' FOR LOGIN ' + QUOTENAME(@p0); EXEC (@sql);";
        /// <summary>
        /// The company table of the e-invoicing database.
        /// </summary>
        const string CrearTablaEmpresaSql = "CREATE TABLE dbo.Empresa (RUT nvarchar(20) NOT NULL, RazonSocial nvarchar(200) NOT NULL, Sucursal nvarchar(100) NOT NULL)";

        const string ArchivoServidor = "Servidor.xml";
        const string ArchivoLocal = "Local.xml";
        const string ArchivoPublicacion = "Publicacion.txt";
        /// <summary>
        /// CreateLocalConfigurationFolderAndFiles writes these names and
        /// ExistsLocalConfigurationFolderAndFiles checks them, so the array must list exactly the
        /// files that are written.
        /// </summary>
        static readonly string[] ArchivosConfiguracion = { ArchivoServidor, ArchivoLocal, ArchivoPublicacion };

        public SqlConnection GetSQLConnection(DatosConexion conexion, bool usarBaseDeDatos)
        {
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = conexion.Servidor ?? "";
            // Without usarBaseDeDatos the connection always opens on master; Ejecutar relies on
            // this and moves to the target database after opening.
            builder.InitialCatalog = usarBaseDeDatos ? conexion.BaseDeDatos ?? "" : "master";
            builder.IntegratedSecurity = conexion.SeguridadIntegrada;
            if (!conexion.SeguridadIntegrada)
            {
                builder.UserID = conexion.Usuario ?? "";
                builder.Password = conexion.Password;
            }
            return new SqlConnection(builder.ConnectionString);
        }

        /// <summary>
        /// With requiereAdministrador the login must also be sysadmin, since the wizard creates
        /// databases and logins there. Item2 holds the reason of a failure.
        /// </summary>
        public Tuple<bool, string> TestConection(DatosConexion conexion, bool usarBaseDeDatos, bool requiereAdministrador)
        {
            try
            {
                using (SqlConnection cn = GetSQLConnection(conexion, usarBaseDeDatos))
                using (var cmd = new SqlCommand("SELECT IS_SRVROLEMEMBER('sysadmin')", cn))
                {
                    cn.Open();
                    // The role query runs only when the admin check is asked for, so a plain test
                    // just opens the connection. Equals compares the boxed int with 1, so a 0 or a
                    // NULL result both count as not sysadmin.
                    if (requiereAdministrador && !Equals(cmd.ExecuteScalar(), 1))
                        return Tuple.Create(false, "El usuario no es administrador (sysadmin) del servidor");
                }
                return Tuple.Create(true, "");
            }
            catch (Exception ex)
            {
                // Any failure, from an unknown server to a rejected login, is returned in Item2
                // instead of being thrown.
                return Tuple.Create(false, ex.Message);
            }
        }

        public List<Sucursal> GetSucursales(SqlConnection connection)
        {
            var sucursales = new List<Sucursal>();
            // The using takes ownership of the connection passed in, so it is closed and disposed
            // on return and cannot be reused by the caller.
            using (connection)
            using (var cmd = new SqlCommand("SELECT ID, Nombre FROM dbo.Sucursales ORDER BY Nombre", connection))
            {
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        sucursales.Add(new Sucursal { ID = reader.GetInt32(0), Nombre = reader.GetString(1) });
            }
            return sucursales;
        }

        public bool ExistsDataBase(DatosConexion conexion, string nombre)
        {
            // Ejecutar returns null only when no row comes back, so a matching name gives a
            // non-null result and true.
            return Ejecutar(conexion, null, "SELECT 1 FROM sys.databases WHERE name = @p0", nombre) != null;
        }

        public void DeleteDataBase(DatosConexion conexion, string nombre)
        {
            // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other sessions first,
            // since DROP DATABASE fails while the database is in use.
            Ejecutar(conexion, null,
                "DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@p0) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@p0); EXEC (@sql);",
                nombre);
        }

        public void BackupDataBase(DatosConexion conexion, string nombre, string archivo)
        {
            // BACKUP DATABASE accepts both the name and the disk path as variables, so plain
            // parameters are enough here.
            Ejecutar(conexion, null, "BACKUP DATABASE @p0 TO DISK = @p1", nombre, archivo);
        }

        /// <summary>
        /// The local database is left empty: the subscription's snapshot fills it with the
        /// branch's partition, which is added here unless the publication already has it.
        /// </summary>
        public void CreateDatabase(DatosConexion local, DatosConexion servidor, int sucursalID, string publicacion)
        {
            Ejecutar(local, null, CrearBaseDeDatosSql, local.BaseDeDatos);
            // The partition key is the ID as text: ID 7 gives host name "7".
            // CreateSuscriptionLocal sends the same text as @hostname, so the agent's filter finds
            // this partition.
            string hostName = sucursalID.ToString();
            // sp_helpmergepartition returns a row for an existing partition, and it is added only
            // when none comes back, so repeating this step still leaves one partition.
            if (Ejecutar(servidor, servidor.BaseDeDatos, "EXEC sp_helpmergepartition @publication = @p0, @host_name = @p1", publicacion, hostName) == null)
                Ejecutar(servidor, servidor.BaseDeDatos, "EXEC sp_addmergepartition @publication = @p0, @host_name = @p1", publicacion, hostName);
        }

        public void CreateDatabaseEfactura(DatosConexion local, DatosConexion servidor, string nombre)
        {
            Ejecutar(local, null, CrearBaseDeDatosSql, nombre);
            // Passing the new database's name makes Ejecutar move there after opening on master,
            // so the table is created in it.
            Ejecutar(local, nombre, CrearTablaEmpresaSql);
        }

        public bool ExistConfiguracionEmpresa(DatosConexion local, string nombre)
        {
            // TOP 1 1 returns a row as soon as the table holds any company; an empty table gives
            // null and so false.
            return Ejecutar(local, nombre, "SELECT TOP 1 1 FROM dbo.Empresa") != null;
        }

        /// <summary>
        /// Copies the company's RUT and name from the central database, under the branch name.
        /// </summary>
        public void CreateDatosEmpresa(DatosConexion servidor, DatosConexion local, string nombre, string sucursal)
        {
            string rut, razonSocial;
            // Unlike Ejecutar, this connects straight to servidor.BaseDeDatos because
            // usarBaseDeDatos is true.
            using (SqlConnection cn = GetSQLConnection(servidor, true))
            using (var cmd = new SqlCommand("SELECT TOP 1 RUT, RazonSocial FROM dbo.Empresa", cn))
            {
                cn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // An empty central company table stops the step before anything is written
                    // locally.
                    if (!reader.Read())
                        throw new Exception("No hay datos de empresa en el servidor");
                    rut = reader.GetString(0);
                    razonSocial = reader.GetString(1);
                }
            }
            Ejecutar(local, nombre, "INSERT INTO dbo.Empresa (RUT, RazonSocial, Sucursal) VALUES (@p0, @p1, @p2)", rut, razonSocial, sucursal);
        }

        public bool ExistsUser(DatosConexion conexion, string usuario)
        {
            return Ejecutar(conexion, null, "SELECT 1 FROM sys.server_principals WHERE name = @p0", usuario) != null;
        }

        /// <summary>
        /// The e-invoicing database is skipped when the wizard's step for it was skipped.
        /// </summary>
        public void CreateUser(DatosConexion local, string baseDeDatos, string usuario, string password, string efacturaDB)
        {
            // QUOTENAME with a single quote as the delimiter makes the password a string literal
            // and doubles any quote in it, so a'b becomes 'a''b'.
            Ejecutar(local, null,
                "DECLARE @sql nvarchar(max) = N'CREATE LOGIN ' + QUOTENAME(@p0) + N' WITH PASSWORD = ' + QUOTENAME(@p1, ''''); EXEC (@sql);",
                usuario, password);
            // Null or empty names are filtered out, so when the e-invoicing step was skipped the
            // login gets a db_owner user only in the main local database.
            foreach (string db in new[] { baseDeDatos, efacturaDB }.Where(db => !string.IsNullOrEmpty(db)))
                Ejecutar(local, db, CrearUsuarioSql + " EXEC sp_addrolemember N'db_owner', @p0;", usuario);
        }

        public void CreateUserOnServerFromLocalUser(DatosConexion servidor, string usuario)
        {
            // The Windows login is created at server level from master, then mapped to a user of
            // the same name in the central database.
            Ejecutar(servidor, null, "DECLARE @sql nvarchar(max) = N'CREATE LOGIN ' + QUOTENAME(@p0) + N' FROM WINDOWS'; EXEC (@sql);", usuario);
            Ejecutar(servidor, servidor.BaseDeDatos, CrearUsuarioSql, usuario);
        }

        public bool ExistsPublicationInServer(DatosConexion servidor, string publicacion)
        {
            return Ejecutar(servidor, servidor.BaseDeDatos, "SELECT 1 FROM dbo.sysmergepublications WHERE name = @p0", publicacion) != null;
        }

        public bool ExistsSubscriptionInServer(DatosConexion servidor, DatosConexion local, string publicacion)
        {
            // The subscriber is named by the local @@SERVERNAME, read over a separate connection
            // to the local server, together with the local database. N'both' matches push and pull
            // subscriptions alike.
            return Ejecutar(servidor, servidor.BaseDeDatos,
                "EXEC sp_helpmergesubscription @publication = @p0, @subscriber = @p1, @subscriber_db = @p2, @subscription_type = N'both'",
                publicacion, GetServerName(local), local.BaseDeDatos) != null;
        }

        public void CreateSuscriptionInServer(DatosConexion servidor, DatosConexion local, string publicacion, string sucursal)
        {
            // Registers the pull subscription under the same subscriber name and database that
            // ExistsSubscriptionInServer looks for; the branch name is stored as its description.
            Ejecutar(servidor, servidor.BaseDeDatos,
                "EXEC sp_addmergesubscription @publication = @p0, @subscriber = @p1, @subscriber_db = @p2, @subscription_type = N'pull', @description = @p3",
                publicacion, GetServerName(local), local.BaseDeDatos, sucursal);
        }

        public bool ExistsSubscriptionLocal(DatosConexion local, string publicacion)
        {
            // Runs in the local database, where the pull subscription is recorded.
            return Ejecutar(local, local.BaseDeDatos, "EXEC sp_helpmergepullsubscription @publication = @p0", publicacion) != null;
        }

        /// <summary>
        /// The agent's job filters the partition by the branch ID and runs every minute.
        /// </summary>
        public void CreateSuscriptionLocal(DatosConexion servidor, DatosConexion local, string publicacion, int sucursalID, string sucursal, bool sincronizarPorFTP)
        {
            // Both procedures run in one batch in the local database and share @p0 to @p2. With
            // Windows security, mode 1 is sent and the login and password go as DBNull; with SQL
            // security, mode 0 comes with the central login and password. @use_ftp gets the text
            // true or false.
            Ejecutar(local, local.BaseDeDatos,
                "EXEC sp_addmergepullsubscription @publisher = @p0, @publisher_db = @p1, @publication = @p2, @description = @p3; " +
                "EXEC sp_addmergepullsubscription_agent @publisher = @p0, @publisher_db = @p1, @publication = @p2, @hostname = @p4, @use_ftp = @p5, " +
                "@publisher_security_mode = @p6, @publisher_login = @p7, @publisher_password = @p8, " +
                "@frequency_type = 4, @frequency_interval = 1, @frequency_subday = 4, @frequency_subday_interval = 1;",
                servidor.Servidor, servidor.BaseDeDatos, publicacion, sucursal, sucursalID.ToString(), sincronizarPorFTP ? "true" : "false",
                servidor.SeguridadIntegrada ? 1 : 0,
                servidor.SeguridadIntegrada ? null : servidor.Usuario,
                servidor.SeguridadIntegrada ? null : servidor.Password);
        }

        public void StartSyncAgent()
        {
            // SQLSERVERAGENT is the agent service of the default instance. Start is called only
            // when the service is not running, and the method returns without waiting for it to
            // reach Running.
            using (var agente = new ServiceController("SQLSERVERAGENT"))
                if (agente.Status != ServiceControllerStatus.Running)
                    agente.Start();
        }

        public void CreateLocalConfigurationFolderAndFiles(string carpeta, DatosConexion servidor, DatosConexion local, string publicacion)
        {
            // CreateDirectory does nothing when the folder already exists, and File.Create in
            // Guardar overwrites, so a second call rewrites all three files.
            Directory.CreateDirectory(carpeta);
            Guardar(Path.Combine(carpeta, ArchivoServidor), servidor);
            Guardar(Path.Combine(carpeta, ArchivoLocal), local);
            File.WriteAllText(Path.Combine(carpeta, ArchivoPublicacion), publicacion);
        }

        public bool ExistsLocalConfigurationFolderAndFiles(string carpeta)
        {
            // A folder that lacks any one of the three files counts as absent, as the test that
            // deletes Local.xml checks.
            return Directory.Exists(carpeta) && ArchivosConfiguracion.All(archivo => File.Exists(Path.Combine(carpeta, archivo)));
        }

        public string GetServerName(DatosConexion local)
        {
            // @@SERVERNAME is the name SQL Server holds for itself, which can differ from the
            // machine name; the as cast gives null when the result is not a string.
            return Ejecutar(local, null, "SELECT @@SERVERNAME") as string;
        }

        /// <summary>
        /// The new name takes effect when SQL Server restarts.
        /// </summary>
        public void ChangeServerName(DatosConexion conexion, string nombreActual, string nombreNuevo)
        {
            // sp_addserver with local fails while another local entry exists, so the current name
            // is dropped first in the same batch.
            Ejecutar(conexion, null, "EXEC sp_dropserver @p0; EXEC sp_addserver @p1, N'local';", nombreActual, nombreNuevo);
        }

        public string GetCurrentMachineName()
        {
            return Environment.MachineName;
        }

        public string GetCurrentWindowsUser()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// Runs sql in baseDeDatos (master when null) with valores as @p0, @p1, ..., and returns
        /// the first column of its first row, or null when it returns no row.
        /// </summary>
        object Ejecutar(DatosConexion conexion, string baseDeDatos, string sql, params object[] valores)
        {
            // Always opens on master and then moves to baseDeDatos, so conexion.BaseDeDatos is
            // used only when a caller passes it in.
            using (SqlConnection cn = GetSQLConnection(conexion, false))
            using (var cmd = new SqlCommand(sql, cn))
            {
                // Parameters are named by position: values ("Pub", "7") bind @p0 = Pub and @p1 =
                // 7. A null value is sent as DBNull so that SQL Server receives NULL.
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
                cn.Open();
                if (baseDeDatos != null)
                    cn.ChangeDatabase(baseDeDatos);
                // ExecuteScalar gives the first column of the first row of the first result set,
                // or null with no row; a SQL NULL there comes back as DBNull, which callers see as
                // not null.
                return cmd.ExecuteScalar();
            }
        }

        static void Guardar(string archivo, DatosConexion conexion)
        {
            // Every public property of DatosConexion is written as an XML element, which is how
            // the test reads Servidor and Usuario back from Servidor.xml.
            using (FileStream stream = File.Create(archivo))
                new XmlSerializer(typeof(DatosConexion)).Serialize(stream, conexion);
        }
    }
}
