/*
 * Reads every row from the sp_obtiene_preguntas stored procedure and turns each one into a
 * Preguntas object, using a MySQL connection built from the connection string given to the
 * constructor. Each call opens its own connection and disposes it when its using block ends, so no
 * connection is kept between calls. The only state that calls share is the connection string and
 * the log.
 */
using Api.Models.Log;
using Api.Models.Preguntas;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    public class PreguntasContext
    {
        public string ConnectionString { get; set; }
        /// <summary>
        /// Created once per context and written only by the catch block; because it is a public
        /// field, a caller can replace it.
        /// </summary>
        public Log log = new Log();

        public PreguntasContext(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>
        /// Builds a new, unopened connection on every call, so the caller must open it and dispose
        /// of it.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Returns every row; on a database or parse error the error is logged and thrown on to the
        /// caller.
        /// </summary>
        public List<Preguntas> ObtienePreguntas()
        {
            List<Preguntas> preguntas = new List<Preguntas>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_preguntas";
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // int.Parse throws on a null or non-numeric column, which fails the
                            // whole call.
                            preguntas.Add(new Preguntas
                            {
                                IdPreguntas = int.Parse(dr["id_preguntas"].ToString()),
                                Pregunta = dr["pregunta"].ToString(),
                                Calificacion = int.Parse(dr["calificacion"].ToString())
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("PreguntasContext-ObtienePreguntas, Error: " + e.Message, (int)enumLog.Error);
                    // A bare throw rethrows the same exception and keeps its original stack trace.
                    throw;
                }
                // Reached only when reading finished without an exception; an empty result set
                // gives an empty list, never null.
                return preguntas;
            }
        }
    }
}
