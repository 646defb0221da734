/*
 * Handles user sign-in and user records through MySQL stored procedures: login, listing, creating,
 * updating, unlocking, and checking whether a user is active. Each method opens its own connection
 * from ConnectionString, calls one procedure and maps result rows by column name. Any exception is
 * logged with the method name and rethrown. Login, InsertaUsuario and ActualizaUsuario pass the
 * Clave value through CryptoSecurity.EncryptString before sending it. The value sent at sign-in
 * and the value sent when a user is saved therefore come from the same transformation.
 */
using Api.Models.Usuarios;
using Api.Utils;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Log;

namespace Api.Context
{
    public class UsuarioContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public UsuarioContext(string connectionString)
        {
            this.ConnectionString = connectionString;

        }
        /// <summary>
        /// Returns a new connection that is not yet open. Each method's using block disposes it,
        /// which closes it even when an exception escapes.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Sends the user name, the transformed Clave and IdAplicacion to the login procedure, then
        /// copies the outcome from its result row. The row supplies a numeric result code, a
        /// message, and the user's name, role, id and branch. If several rows come back, the last
        /// one overwrites the others. If none come back, the ResultadoLogin is returned as its
        /// constructor left it. The procedure decides what each result code means.
        /// </summary>
        public ResultadoLogin Login(Login login)
        {
            ResultadoLogin resultado = new ResultadoLogin();
            // In this method the try also encloses CryptoSecurity creation and connection
            // creation, so failures there are logged and rethrown as well.
            try
            {
                CryptoSecurity cryptoSecurity = new CryptoSecurity();
                using (MySqlConnection conn = GetConnection())
                {
                    MySqlCommand cmd = new MySqlCommand();

                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_logeo";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_usuario", login.Usuario);
                    cmd.Parameters["@p_usuario"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_clave", cryptoSecurity.EncryptString(login.Clave));
                    cmd.Parameters["@p_clave"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", login.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Every integer column is required. A NULL in any of them makes
                            // int.Parse throw, and the catch logs and rethrows rather than
                            // returning a half-filled result.
                            resultado.Resultado = int.Parse(reader["resultado"].ToString());
                            resultado.Mensaje = reader["mensaje"].ToString();
                            resultado.Usuario = reader["usuario"].ToString();
                            resultado.IdRol = int.Parse(reader["id_rol"].ToString());
                            resultado.IdUsuario = int.Parse(reader["id_usuario"].ToString());
                            resultado.IdSucursales = int.Parse(reader["id_sucursales"].ToString());
                        }
                    }
                }
                return resultado;


            }
            catch (Exception ex)
            {
                log.RegistraLog("UsuarioContext-Login, Error: " + ex.Message, (int)enumLog.Error);
                throw;
            }
        }

        /// <summary>
        /// Sends IdUsuario and IdAplicacion, and the procedure decides which rows they select. Each
        /// row becomes a Usuarios with ten fields set. Clave and IdAplicacion are not read back, so
        /// the returned objects carry no Clave value.
        /// </summary>
        public List<Usuarios> ObtieneUsuarios(Usuarios usuario)
        {
            List<Usuarios> usuarios = new List<Usuarios>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_usuarios";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuario.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", usuario.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Activo is true only when the column text is exactly "1". The four
                            // integer fields go through int.Parse, so a NULL id_usuario,
                            // id_puesto, id_rol or id_sucursales fails the whole call. The text
                            // fields do not fail on NULL.
                            usuarios.Add(new Usuarios
                            {
                                IdUsuario = int.Parse(reader["id_usuario"].ToString()),
                                Usuario = reader["usuario"].ToString(),
                                Nombre = reader["nombre"].ToString(),
                                ApellidoPaterno = reader["apellido_paterno"].ToString(),
                                ApellidoMaterno = reader["apellido_materno"].ToString(),
                                CorreoElectronico = reader["correo_electronico"].ToString(),
                                IdPuesto = int.Parse(reader["id_puesto"].ToString()),
                                IdRol = int.Parse(reader["id_rol"].ToString()),
                                Activo = reader["activo"].ToString().Equals("1"),
                                IdSucursales = int.Parse(reader["id_sucursales"].ToString())
                            }
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("UsuarioContext-ObtieneUsuarios, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
                return usuarios;
            }
        }

        /// <summary>
        /// Creates a user from the login name, Clave, the profile fields, IdPuesto, IdRol,
        /// IdSucursales and IdAplicacion. IdUsuario and Activo are not sent, and the new user's id
        /// is not returned to the caller.
        /// </summary>
        public void InsertaUsuario(Usuarios usuario)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                CryptoSecurity cryptoSecurity = new CryptoSecurity();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_usuario";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_usuario", usuario.Usuario);
                    cmd.Parameters["@p_usuario"].Direction = ParameterDirection.Input;
                    // EncryptString runs inside the try, so anything it throws is logged and
                    // rethrown in the same way as a database error.
                    cmd.Parameters.AddWithValue("@p_clave", cryptoSecurity.EncryptString(usuario.Clave));
                    cmd.Parameters["@p_clave"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_nombre", usuario.Nombre);
                    cmd.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_paterno", usuario.ApellidoPaterno);
                    cmd.Parameters["@p_apellido_paterno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_materno", usuario.ApellidoMaterno);
                    cmd.Parameters["@p_apellido_materno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_correo_electronico", usuario.CorreoElectronico);
                    cmd.Parameters["@p_correo_electronico"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_puesto", usuario.IdPuesto);
                    cmd.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_rol", usuario.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", usuario.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", usuario.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("UsuarioContext-InsertaUsuario, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
            }
        }

        /// <summary>
        /// Sends every field, including Activo and the Clave passed through EncryptString. The
        /// caller should therefore fill the whole object, because any field left unset is sent as
        /// its default and the procedure receives that value.
        /// </summary>
        public void ActualizaUsuario(Usuarios usuario)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                CryptoSecurity cryptoSecurity = new CryptoSecurity();

                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_actualiza_usuario";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuario.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_usuario", usuario.Usuario);
                    cmd.Parameters["@p_usuario"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_clave", cryptoSecurity.EncryptString(usuario.Clave));
                    cmd.Parameters["@p_clave"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_nombre", usuario.Nombre);
                    cmd.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_paterno", usuario.ApellidoPaterno);
                    cmd.Parameters["@p_apellido_paterno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_apellido_materno", usuario.ApellidoMaterno);
                    cmd.Parameters["@p_apellido_materno"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_correo_electronico", usuario.CorreoElectronico);
                    cmd.Parameters["@p_correo_electronico"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_puesto", usuario.IdPuesto);
                    cmd.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_rol", usuario.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_activo", usuario.Activo);
                    cmd.Parameters["@p_activo"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", usuario.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", usuario.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("UsuarioContext-ActualizaUsuario, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
            }
        }

        /// <summary>
        /// Calls the unlock procedure with IdUsuario only. As in Login, the try also encloses
        /// connection creation. The affected-row count is not checked, so an unknown id raises no
        /// error here.
        /// </summary>
        public void Desbloquea(Usuarios usuarios)
        {
            try
            {
                using (MySqlConnection conn = GetConnection())
                {
                    MySqlCommand cmd = new MySqlCommand();


                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_desbloquea_usuario";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuarios.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                log.RegistraLog("UsuarioContext-Desbloquea, Error: " + ex.Message, (int)enumLog.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns true only when a row comes back whose activo text is exactly "1". No rows gives
        /// false, the same answer as an inactive user, and with several rows the last one decides.
        /// For example, activo 1 gives true, while activo 0 or NULL gives false.
        /// </summary>
        public bool UsuarioActivo(Usuarios usuario)
        {
            bool activo = false;
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_usuario_activo";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_usuario", usuario.IdUsuario);
                    cmd.Parameters["@p_id_usuario"].Direction = ParameterDirection.Input;
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            activo = reader["activo"].ToString().Equals("1");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("UsuarioContext-UsuarioActivo, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
                return activo;
            }
        }

    }
}
