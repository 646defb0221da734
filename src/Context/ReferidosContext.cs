/*
 * Reads Referidos rows for a report and inserts new ones through two MySQL stored procedures,
 * opening and disposing one connection per call from the connection string given at construction.
 * The read passes FechaInicio, FechaFin and IdSucursales from a ReporteReferidos and maps each
 * returned row into a Referidos, taking every column except the id as a string. The insert binds
 * four fields of a Referidos and discards any result. Each catch block writes to the shared log
 * before rethrowing.
 */
using Api.Models.Log;
using Api.Models.Referidos;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    public class ReferidosContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public ReferidosContext(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Date range and branch list are passed through unchanged; the procedure decides
        /// inclusivity and filtering. On failure the error is logged and thrown on to the caller.
        /// </summary>
        public List<Referidos> ObtieneReferidos(ReporteReferidos reporteReferidos)
        {
            List<Referidos> referidos = new List<Referidos>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_referidos";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // AddWithValue infers the MySQL type of each value from its runtime type, so
                    // the procedure receives the values in whatever form the model holds them.
                    cmd.Parameters.AddWithValue("@p_fecha_inicio", reporteReferidos.FechaInicio);
                    cmd.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_fecha_fin", reporteReferidos.FechaFin);
                    cmd.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;
                    // IdSucursales goes in as one parameter, whatever it contains; its format must
                    // match what the procedure parses.
                    cmd.Parameters.AddWithValue("@p_id_sucursales", reporteReferidos.IdSucursales);
                    cmd.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Only the id is parsed, and a null or non-numeric id throws and fails
                            // the whole call. If fecha_capturista is a date column, ToString
                            // formats it with the current culture rather than a fixed pattern.
                            // Estatus is read as text, while the insert sends IdEstatus.
                            referidos.Add(new Referidos
                            {
                                IdReferidos = int.Parse(dr["id_referidos"].ToString()),
                                Nombre = dr["nombre"].ToString(),
                                Celular = dr["celular"].ToString(),
                                Estatus = dr["estatus"].ToString(),
                                FechaCapturista = dr["fecha_capturista"].ToString()
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("ReferidosContext-ObtieneReferidos, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
                // An empty result set gives an empty list, never null.
                return referidos;
            }
        }

        /// <summary>
        /// Errors are logged and thrown on, so a failed insert is reported to the caller.
        /// </summary>
        public void InsertaReferidos(Referidos referidos)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_referidos";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Only Nombre, Celular, IdEstatus and Capturista are sent; IdReferidos,
                    // Estatus and FechaCapturista of the argument are not passed to the procedure.
                    cmd.Parameters.AddWithValue("@p_nombre", referidos.Nombre);
                    cmd.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_celular", referidos.Celular);
                    cmd.Parameters["@p_celular"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_estatus", referidos.IdEstatus);
                    cmd.Parameters["@p_id_estatus"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_capturista", referidos.Capturista);
                    cmd.Parameters["@p_capturista"].Direction = ParameterDirection.Input;
                    // The affected-row count is discarded, so the method returns normally unless
                    // the procedure or the connection throws.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    log.RegistraLog("ReferidosContext-InsertaReferidos, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
            }
        }
    }
}
