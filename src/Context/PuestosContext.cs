/*
 * Reads, inserts and updates Puestos rows through three MySQL stored procedures, opening and
 * disposing one connection per call from the connection string given at construction. Each method
 * builds a command on that connection, binds input parameters by name from fields of the Puestos
 * argument, and executes it. The read maps each returned row into a new Puestos, while the insert
 * and update discard any result. Calls can be made in any order, and they share only the
 * connection string and the log.
 */
using Api.Models.Log;
using Api.Models.Puestos;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    public class PuestosContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public PuestosContext(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Only IdPuesto and IdAplicacion of the argument are sent; how they filter is decided by
        /// the stored procedure. Failures are logged and thrown on to the caller.
        /// </summary>
        public List<Puestos> ObtienePuestos(Puestos puesto)
        {
            List<Puestos> puestos = new List<Puestos>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_puestos";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Parameter names must match the names the stored procedure declares;
                    // AddWithValue infers the MySQL type from the runtime type of each value.
                    cmd.Parameters.AddWithValue("@p_id_puesto", puesto.IdPuesto);
                    // Input is already the default direction for a new parameter, so this line and
                    // the similar ones below do not change behaviour.
                    cmd.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", puesto.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Activo is true only when the column's text is exactly "1"; "0", or
                            // the empty string a null value produces, gives false. IdAplicacion is
                            // not read from the row, so it keeps its default value in the returned
                            // objects.
                            puestos.Add(new Puestos
                            {
                                IdPuesto = int.Parse(dr["id_puesto"].ToString()),
                                Puesto = dr["puesto"].ToString(),
                                Activo = dr["activo"].ToString().Equals("1")
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("PuestosContext-ObtienePuestos, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
                // An empty result set gives an empty list.
                return puestos;
            }
        }

        /// <summary>
        /// Errors are logged and thrown on, so the caller learns that the insert failed.
        /// </summary>
        public void InsertaPuesto(Puestos puesto)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_puestos";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Only Puesto and IdAplicacion are sent; IdPuesto and Activo of the argument
                    // are not passed to the procedure.
                    cmd.Parameters.AddWithValue("@p_puesto", puesto.Puesto);
                    cmd.Parameters["@p_puesto"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", puesto.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;
                    // The count of affected rows is discarded, so an insert that changes nothing
                    // still returns normally.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    log.RegistraLog("PuestosContext-InsertaPuesto, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
            }
        }

        /// <summary>
        /// Errors are logged and thrown on, so a failed update is reported to the caller.
        /// </summary>
        public void ActualizaPuesto(Puestos puesto)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_actualiza_puestos";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // IdAplicacion is not sent here, unlike in the read and insert calls.
                    cmd.Parameters.AddWithValue("@p_id_puesto", puesto.IdPuesto);
                    cmd.Parameters["@p_id_puesto"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_puesto", puesto.Puesto);
                    cmd.Parameters["@p_puesto"].Direction = ParameterDirection.Input;
                    // Activo goes in as a .NET bool with its inferred type, while the read
                    // compares the same column to the text "1".
                    cmd.Parameters.AddWithValue("@p_activo", puesto.Activo);
                    cmd.Parameters["@p_activo"].Direction = ParameterDirection.Input;
                    // The affected-row count is ignored, so an IdPuesto that matches no row still
                    // returns without error.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    log.RegistraLog("PuestosContext-ActualizaPuesto, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
            }
        }
    }
}
