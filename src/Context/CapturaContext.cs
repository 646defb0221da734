/*
 * Reads and writes capture records through MySQL stored procedures: a bulk load of base records,
 * two searches that share one row mapping, assignment of a capture to a capturista, and the
 * capturista's update of status and call fields. Each public method opens its own connection from
 * ConnectionString, either directly or through BuscaCapturas, so no connection or transaction is
 * shared between calls. Failures are written to the log with the method or procedure name and then
 * rethrown unchanged to the caller. Both searches turn every row into a Captura in BuscaCapturas,
 * which parses the numeric columns from their text.
 */
using Api.Models.Captura;
using Api.Models.Log;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Api.Context
{
    public class CapturaContext
    {
        /// <summary>
        /// Read each time GetConnection runs, so a change here affects only connections opened
        /// after it.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Each context instance creates its own Log, and every catch block in this class writes
        /// its error message through it before rethrowing.
        /// </summary>
        public Log log = new Log();

        public CapturaContext(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection; callers open it and dispose of it in their using
        /// blocks, so no connection outlives a method call.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Loads a base of captures: every field of each record but the capturista's work, which
        /// starts empty with the first status.
        /// </summary>
        public void InsertaCapturas(List<Captura> capturas)
        {
            // One connection and one command serve the whole list, so records are sent one after
            // another in list order. Nothing here wraps them in a transaction: if the third record
            // fails, the first two have already run and this method does not undo them, and the
            // rest are never sent. An empty list opens the connection and executes nothing; a null
            // list throws inside the try and is logged and rethrown.
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_captura";
                    cmd.CommandType = CommandType.StoredProcedure;
                    foreach (Captura captura in capturas)
                    {
                        // The same command is reused for each record, so the previous record's
                        // parameters must go first; otherwise the collection would hold a second
                        // set of the same parameter names.
                        cmd.Parameters.Clear();
                            // Input is already a parameter's default direction, so each Direction
                            // line only restates it; the names must match those declared by
                            // sp_inserta_captura. Only the base fields are sent: IdCaptura,
                            // status, capturista and the call fields are not part of this call.
                            cmd.Parameters.AddWithValue("@p_folio", captura.Folio);
                            cmd.Parameters["@p_folio"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_nombre", captura.Nombre);
                            cmd.Parameters["@p_nombre"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_cuenta", captura.Cuenta);
                            cmd.Parameters["@p_cuenta"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_producto_up", captura.ProductoUP);
                            cmd.Parameters["@p_producto_up"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_correo", captura.Correo);
                            cmd.Parameters["@p_correo"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_celular", captura.Celular);
                            cmd.Parameters["@p_celular"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_telefono_fijo", captura.TelefonoFijo);
                            cmd.Parameters["@p_telefono_fijo"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_telefono_trabajo", captura.TelefonoTrabajo);
                            cmd.Parameters["@p_telefono_trabajo"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_fecha_captura", captura.FechaCaptura);
                            cmd.Parameters["@p_fecha_captura"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_costo", captura.Costo);
                            cmd.Parameters["@p_costo"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_flag_actividad", captura.FlagActividad);
                            cmd.Parameters["@p_flag_actividad"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_banco_emisor", captura.BancoEmisor);
                            cmd.Parameters["@p_banco_emisor"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_condicion_tdc_adicional", captura.CondicionTDCAdicional);
                            cmd.Parameters["@p_condicion_tdc_adicional"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_seg_revolvencia", captura.SegRevolvencia);
                            cmd.Parameters["@p_seg_revolvencia"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_saldo", captura.Saldo);
                            cmd.Parameters["@p_saldo"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_propension", captura.Propension);
                            cmd.Parameters["@p_propension"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_antiguedad", captura.Antiguedad);
                            cmd.Parameters["@p_antiguedad"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_limite_credito", captura.LimiteCredito);
                            cmd.Parameters["@p_limite_credito"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_incremento", captura.Incremento);
                            cmd.Parameters["@p_incremento"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_tipo_base", captura.TipoBase);
                            cmd.Parameters["@p_tipo_base"].Direction = ParameterDirection.Input;
                            cmd.Parameters.AddWithValue("@p_fecha_sanitizacion", captura.FechaSanitizacion);
                            cmd.Parameters["@p_fecha_sanitizacion"].Direction = ParameterDirection.Input;
                        // Runs once per record, and the procedure's own result is not read.
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("CapturaContext-InsertaCapturas, Error: " + ex.Message, (int)enumLog.Error);
                    // A bare throw keeps the original exception and its stack trace for the
                    // caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Same filters and mapping as ObtieneCapturasCapturistas; only the procedure differs. In
        /// the tests, Tipo 0 and Capturista 0 leave that filter off, Tipo otherwise picks a status
        /// id, and Indicador matches a folio and that folio with a suffix alike.
        /// </summary>
        public List<Captura> ObtieneCapturas(BusquedaCaptura busquedaCaptura)
        {
            return BuscaCapturas("sp_obtiene_capturas", busquedaCaptura);
        }

        /// <summary>
        /// In the tests this finds the captures assigned to one capturista even when Indicador is
        /// empty.
        /// </summary>
        public List<Captura> ObtieneCapturasCapturistas(BusquedaCaptura busquedaCaptura)
        {
            return BuscaCapturas("sp_obtiene_capturas_capturistas", busquedaCaptura);
        }

        /// <summary>
        /// Sends only the capture id and the capturista id, and reads no other field of the
        /// Captura. This method does not check how many rows changed, so an id that matches no
        /// capture raises no error here.
        /// </summary>
        public void ActualizaRolCaptura(Captura captura)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_actualiza_rol_captura";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_captura", captura.IdCaptura);
                    cmd.Parameters["@p_id_captura"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_capturista", captura.Capturista);
                    cmd.Parameters["@p_capturista"].Direction = ParameterDirection.Input;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("CapturaContext-ActualizaRolCaptura, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
            }
        }

        /// <summary>
        /// Records the capturista's work on a capture: its status and the fields worked on the call.
        /// </summary>
        public void ActualizaCaptura(Captura captura)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_actualiza_captura";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Adicional and Agendado are passed as bool; BuscaCapturas reads them back as
                    // true only when the column text is exactly "1".
                    cmd.Parameters.AddWithValue("@p_id_captura", captura.IdCaptura);
                    cmd.Parameters["@p_id_captura"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_id_estatus", captura.IdEstatus);
                    cmd.Parameters["@p_id_estatus"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_adicional", captura.Adicional);
                    cmd.Parameters["@p_adicional"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_comentario", captura.Comentario);
                    cmd.Parameters["@p_comentario"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_msi", captura.MSI);
                    cmd.Parameters["@p_msi"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_agendado", captura.Agendado);
                    cmd.Parameters["@p_agendado"].Direction = ParameterDirection.Input;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.RegistraLog("CapturaContext-ActualizaCaptura, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
            }
        }

        /// <summary>
        /// procedimiento names the stored procedure to call, and it also goes into the log message
        /// so that a failure shows which search broke. The list is returned only when every row
        /// parsed; any error discards it and rethrows.
        /// </summary>
        private List<Captura> BuscaCapturas(string procedimiento, BusquedaCaptura busquedaCaptura)
        {
            List<Captura> capturas = new List<Captura>();
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = procedimiento;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_indicador", busquedaCaptura.Indicador);
                    cmd.Parameters["@p_indicador"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_tipo", busquedaCaptura.Tipo);
                    cmd.Parameters["@p_tipo"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_capturista", busquedaCaptura.Capturista);
                    cmd.Parameters["@p_capturista"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Every int field is parsed from the column's text with int.Parse. A
                            // NULL column reads as DBNull, whose text is empty, and that or a
                            // non-integer text such as "1500.50" throws FormatException, which
                            // fails the whole search. The tests expect Capturista 0 for an
                            // unassigned capture, so the procedures must give id_capturista as 0
                            // there. id_capturista fills Capturista, while the capturista column
                            // fills NombreCapturista. Text fields read NULL as an empty string.
                            capturas.Add(new Captura
                            {
                                IdCaptura = int.Parse(reader["id_captura"].ToString()),
                                Folio = reader["folio"].ToString(),
                                Nombre = reader["nombre"].ToString(),
                                Cuenta = int.Parse(reader["cuenta"].ToString()),
                                ProductoUP = reader["producto_up"].ToString(),
                                Correo = reader["correo"].ToString(),
                                Celular = reader["celular"].ToString(),
                                TelefonoFijo = reader["telefono_fijo"].ToString(),
                                TelefonoTrabajo = reader["telefono_trabajo"].ToString(),
                                FechaCaptura = reader["fecha_captura"].ToString(),
                                Costo = int.Parse(reader["costo"].ToString()),
                                FlagActividad = reader["flag_actividad"].ToString(),
                                BancoEmisor = reader["banco_emisor"].ToString(),
                                CondicionTDCAdicional = reader["condicion_tdc_adicional"].ToString(),
                                SegRevolvencia = reader["seg_revolvencia"].ToString(),
                                Saldo = int.Parse(reader["saldo"].ToString()),
                                Propension = reader["propension"].ToString(),
                                Antiguedad = int.Parse(reader["antiguedad"].ToString()),
                                LimiteCredito = int.Parse(reader["limite_credito"].ToString()),
                                Incremento = int.Parse(reader["incremento"].ToString()),
                                Adicional = reader["adicional"].ToString().Equals("1"),
                                Comentario = reader["comentario"].ToString(),
                                MSI = reader["msi"].ToString(),
                                Agendado = reader["agendado"].ToString().Equals("1"),
                                IdEstatus = int.Parse(reader["id_estatus"].ToString()),
                                TipoBase = reader["tipo_base"].ToString(),
                                FechaSanitizacion = reader["fecha_sanitizacion"].ToString(),
                                FechaCapturista = reader["fecha_capturista"].ToString(),
                                Capturista = int.Parse(reader["id_capturista"].ToString()),
                                NombreCapturista = reader["capturista"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("CapturaContext-" + procedimiento + ", Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
                // Reached only when no exception was thrown.
                return capturas;
            }
        }
    }
}
