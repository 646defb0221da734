/*
 * Lists the capture statuses from sp_obtiene_estatus, one Estatus per row, on a connection opened
 * and closed within the call, logging and rethrowing any error.
 */
using Api.Models.Estatus;
using Api.Models.Log;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    public class EstatusContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public EstatusContext(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        public List<Estatus> ObtieneEstatus()
        {
            List<Estatus> estatus = new List<Estatus>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_estatus";
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // id_estatus must hold integer text; a NULL or any other text throws
                            // FormatException, which fails the whole list. The catalog tests
                            // expect id 2 named "Venta" here.
                            estatus.Add(new Estatus
                            {
                                IdEstatus = int.Parse(dr["id_estatus"].ToString()),
                                Nombre = dr["nombre"].ToString()
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("EstatusContext-ObtieneEstatus, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
                // An empty table gives an empty list, not null.
                return estatus;
            }
        }
    }
}
