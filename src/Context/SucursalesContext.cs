/*
 * Lists, creates and updates branch records through MySQL stored procedures, using the same
 * per-call pattern as the other context classes. Each method gets a new connection from
 * ConnectionString, makes one procedure call with input parameters, and maps rows by column name.
 * Any exception is logged and rethrown. Between calls the class keeps no state beyond
 * ConnectionString and the log object.
 */
using Api.Models.Sucursales;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Log;

namespace Api.Context
{
    public class SucursalesContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();
        public SucursalesContext(string connectionString)
        {
            this.ConnectionString = connectionString;

        }
        /// <summary>
        /// Each call gets its own connection that is not yet open. The caller's using block
        /// disposes it, which closes it even on failure.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);

        }
        /// <summary>
        /// Only sucursal.IdAplicacion is sent. Each row becomes a Sucursales with IdSucursales and
        /// NombreSucursal, and IdAplicacion on the results is left unset. No rows gives an empty
        /// list. A NULL id_sucursales makes int.Parse throw, and that exception is logged and
        /// rethrown instead of a partial list being returned.
        /// </summary>
        public List<Sucursales> ObtieneSucursales(Sucursales sucursal)
        {
            List<Sucursales> sucursales = new List<Sucursales>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_sucursales";
                    cmd.CommandType = CommandType.StoredProcedure;
                    
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", sucursal.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;



                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            sucursales.Add(new Sucursales
                            {
                                IdSucursales = int.Parse(reader["id_sucursales"].ToString()),
                                NombreSucursal = reader["nombre_sucursal"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("SucursalesContext-ObtieneSucursales, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }

                return sucursales;
            }
        }



        /// <summary>
        /// Sends the branch name and IdAplicacion and returns nothing. The new branch's id is
        /// therefore not given back, and a caller needing it must read it through
        /// ObtieneSucursales.
        /// </summary>
        public void InsertaSucursal(Sucursales sucursal)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_sucursales";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_nombre_sucursal", sucursal.NombreSucursal);
                    cmd.Parameters["@p_nombre_sucursal"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", sucursal.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("SucursalesContext-InsertaSucursal, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
            }
        }

        /// <summary>
        /// Identifies the branch by IdSucursales and sends NombreSucursal. Unlike the insert and
        /// list methods, it does not pass IdAplicacion. The affected-row count is not checked, so
        /// an unknown id raises no error here.
        /// </summary>
        public void ActualizaSucursal(Sucursales sucursal)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_actualiza_sucursal";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_sucursales", sucursal.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_nombre_sucursal", sucursal.NombreSucursal);
                    cmd.Parameters["@p_nombre_sucursal"].Direction = ParameterDirection.Input;

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("SucursalesContext-ActualizaSucursal, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }
            }
        }
    }

}
