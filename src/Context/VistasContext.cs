/*
 * Lists the view records for an application through one MySQL stored procedure. It opens a new
 * connection from ConnectionString for the call, and any exception is logged and rethrown.
 */
using Api.Models.Vistas;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using Api.Models.Log;

namespace Api.Context
{
    public class VistasContext
    {
        public string ConnectionString { get; set; }
        public Log log = new Log();

        public VistasContext(string connectionString)
        {
            this.ConnectionString = connectionString;

        }
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);

        }
        /// <summary>
        /// Only vista.IdAplicacion is sent. Each row becomes a Vistas with IdVista and NombreVista,
        /// and no rows gives an empty list. A NULL id_vista makes int.Parse throw, and that
        /// exception is logged and rethrown, so no partial list is returned.
        /// </summary>
        public List<Vistas> ObtieneVistas(Vistas vista)
        {
            List<Vistas> vistas = new List<Vistas>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_obtiene_vistas";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_aplicacion", vista.IdAplicacion);
                    cmd.Parameters["@p_id_aplicacion"].Direction = ParameterDirection.Input;




                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            vistas.Add(new Vistas
                            {
                                IdVista = int.Parse(reader["id_vista"].ToString()),
                                NombreVista = reader["nombre_vista"].ToString()

                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("VistasContext-ObtieneVistas, Error: " + ex.Message, (int)enumLog.Error);
                    throw;

                }

                return vistas;
            }
        }

    }
}
