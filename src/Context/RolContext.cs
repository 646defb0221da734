/*
 * Reads and writes role records, and the links between roles and views, through MySQL stored
 * procedures. Each public method follows one pattern: it opens a new connection from
 * ConnectionString, calls one named procedure with input parameters taken from its argument, and
 * maps result rows by column name into model objects or a single number. No connection is shared
 * between calls. The only state the methods share is ConnectionString and the log object. Any
 * exception is written to the log with the class and method name and then rethrown, so callers
 * still receive the original failure.
 */
using Api.Models.Roles;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Log;

namespace Api.Context
{
    public class RolContext
    {


        /// <summary>
        /// This is read on every GetConnection call, so changing it after construction affects
        /// later method calls but not a connection that is already open.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// All methods of this instance share this object to record failures at the Error level
        /// before rethrowing them.
        /// </summary>
        public Log log = new Log();
        public RolContext(string connectionString)
        {
            this.ConnectionString = connectionString;

        }
        /// <summary>
        /// Returns a new connection that is not yet open. Each caller opens it and disposes it in a
        /// using block, which closes it even when an exception escapes.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);

        }
        /// <summary>
        /// Returns the role-to-view links the procedure yields for roles.IdRol, and only IdRol is
        /// read from the argument. No rows gives an empty list. For example, a row with id_rol 3
        /// and id_vista 12 adds RolVistas { IdRol = 3, IdVista = 12 } to the list.
        /// </summary>
        public List<RolVistas> ObtieneVistasPorRol(Models.Roles.Roles roles)
        {
            List<RolVistas> rolVistas = new List<RolVistas>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_vistas_por_rol";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Parameter names must match the stored procedure's parameter names. Input is
                    // already the default direction, so setting it on the next line only makes it
                    // explicit.
                    cmd.Parameters.AddWithValue("@p_id_rol", roles.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;




                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Both values pass through ToString and int.Parse, so a NULL in either
                            // column makes int.Parse throw. The catch below logs and rethrows, and
                            // the partly filled list is never returned.
                            rolVistas.Add(new RolVistas
                            {
                                IdRol = int.Parse(reader["id_rol"].ToString()),
                                IdVista = int.Parse(reader["id_vista"].ToString())



                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The log entry holds only ex.Message. The bare throw keeps the original
                    // exception and its stack trace for the caller.
                    log.RegistraLog("RolContext-ObtieneVistasPorRol, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }

                return rolVistas;
            }
        }

        /// <summary>
        /// Sends both rol.IdRol and rol.IdAplicacion, and the procedure decides which rows come
        /// back. Each row becomes a Roles with IdRol, Rol and Activo set. IdAplicacion is not
        /// filled from the result.
        /// </summary>
        public List<Models.Roles.Roles> ObtieneRoles(Models.Roles.Roles rol)
        {
            List<Models.Roles.Roles> roles = new List<Models.Roles.Roles>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_roles";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", rol.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", rol.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;




                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Activo is true only when the column's text is exactly "1". A value
                            // of 1 gives true, while 0, NULL or any other text gives false.
                            roles.Add(new Models.Roles.Roles
                            {
                                IdRol = int.Parse(reader["id_rol"].ToString()),
                                Rol = reader["rol"].ToString(),
                                Activo = reader["activo"].ToString().Equals("1")



                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("RolContext-ObtieneRoles, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }

                return roles;
            }
        }

        /// <summary>
        /// Creates a role named roles.Rol under roles.IdAplicacion and returns the id_rol the
        /// procedure selects back. If several rows come back, the last one wins. If none come back,
        /// the result stays 0. For example, a single row with id_rol 7 makes the method return 7.
        /// </summary>
        public int InsertaRol(Models.Roles.Roles roles)
        {
            int resultado = 0;
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_rol";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_rol", roles.Rol);
                    cmd.Parameters["@p_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", roles.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;
                    // This uses ExecuteReader rather than ExecuteNonQuery because the new id
                    // arrives as a result row, not as an output parameter.
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            resultado = int.Parse(reader["id_rol"].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("RolContext-InsertaRol, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
                return resultado;
            }
        }

        /// <summary>
        /// Links one view to one role and returns nothing, so this code cannot tell a caller
        /// whether a duplicate link was added or refused.
        /// </summary>
        public void InsertaRolVista(RolVistas rolVistas)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_rol_vista";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", rolVistas.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_vista", rolVistas.IdVista);
                    cmd.Parameters["@p_id_vista"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("RolContext-InsertaRolVista, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
            }
        }

        /// <summary>
        /// Removes the link identified by the pair IdRol and IdVista. The affected-row count from
        /// ExecuteNonQuery is not checked, so a pair that does not exist raises no error here.
        /// </summary>
        public void EliminaRolVista(RolVistas rolVistas)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_elimina_rol_vista";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", rolVistas.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_vista", rolVistas.IdVista);
                    cmd.Parameters["@p_id_vista"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("RolContext-EliminaRolVista, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
            }
        }

        /// <summary>
        /// Always sends IdRol, Rol and Activo together, so a field the caller leaves at its default
        /// is sent as that default. Activo goes to the procedure as a bool.
        /// </summary>
        public void ActualizaRol(Models.Roles.Roles roles)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_actualiza_roles";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_rol", roles.IdRol);
                    cmd.Parameters["@p_id_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_rol", roles.Rol);
                    cmd.Parameters["@p_rol"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_activo", roles.Activo);
                    cmd.Parameters["@p_activo"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("RolContext-ActualizaRol, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
            }
        }

    }
}
