/*
 * Reads report data from MySQL. Each public method opens its own connection from ConnectionString
 * and calls one stored procedure, passing input parameters copied from a ParametrosReportes
 * object. It then maps the rows it reads into model objects. Four methods return a list of
 * EstructuraReportes, and two return a single PromedioReporte holding one average. The only shared
 * state is the connection string and the log instance, so after construction the methods can be
 * called in any order. Every method writes a failure to the log and throws it on to the caller, so
 * a report is never returned partly filled.
 */
using Api.Models.Log;
using Api.Models.Reportes;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Api.Context
{
    public class ReportesContext
    {
        /// <summary>
        /// GetConnection reads this value on each call. If it is changed after construction, only
        /// connections opened later use the new value; a report already running keeps its
        /// connection.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// One Log instance serves every method. Each catch block passes it a message prefixed with
        /// the class and method name, and the Error level cast to int.
        /// </summary>
        public Log log = new Log();

        /// <summary>
        /// The string is stored as given, with no check. An empty or malformed value first shows up
        /// when a method calls Open. That call is inside the try block, so the failure is logged
        /// and thrown like any other.
        /// </summary>
        public ReportesContext(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection on every call. The caller owns it and disposes it
        /// through its using block, so no connection is shared between reports.
        /// </summary>
        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Runs sp_reporte_captura_general for a date range and a branch filter. It returns one
        /// EstructuraReportes per row; an error is logged and thrown on to the caller.
        /// </summary>
        public List<EstructuraReportes> ReporteCapturaDratarel(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Listado = new List<EstructuraReportes>();
            // The using block disposes the connection on every path, including after a caught
            // exception.
            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand MySqlCommand = new MySqlCommand();
                try
                {
                    connection.Open();
                    MySqlCommand.Connection = connection;
                    MySqlCommand.CommandText = "sp_reporte_captura_general";
                    MySqlCommand.CommandType = CommandType.StoredProcedure;
                    // AddWithValue takes the MySQL parameter type from the .NET type of
                    // FechaInicio. The parameter names must match the stored procedure's own
                    // parameter names, or the call fails and ends in the catch block.
                    MySqlCommand.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    MySqlCommand.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    MySqlCommand.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;

                    // IdSucursales is sent as one parameter value. Any splitting or matching of
                    // several branches would happen inside the procedure, not in this code.
                    MySqlCommand.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    MySqlCommand.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    // The reader is disposed at the end of this block, before the connection's
                    // using block ends. The reader is therefore closed before the list is
                    // returned.
                    using (MySqlDataReader reader = MySqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Column names here must match the result set of
                            // sp_reporte_captura_general exactly, or the indexer throws and the
                            // report fails. A DBNull column turns into an empty string
                            // through ToString(), so each guarded numeric field (Cuenta, Saldo,
                            // Antiguedad, LimiteCredito, Incremento) becomes 0 when it is null or
                            // empty. Costo has no such guard, so a null or empty costo throws.
                            // int.Parse also throws for decimals such as "12.5" and
                            // for values outside the Int32 range. Adicional and Agendado are true
                            // only for the exact text "1"; "true", "01" or null all give false.
                            Listado.Add(new EstructuraReportes()
                            {
                                Folio = reader["folio"].ToString(),
                                Nombre = reader["nombre"].ToString(),
                                Cuenta = (string.IsNullOrEmpty(reader["cuenta"].ToString())) ? 0 : int.Parse(reader["cuenta"].ToString()),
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
                                Saldo = (string.IsNullOrEmpty(reader["saldo"].ToString())) ? 0 : int.Parse(reader["saldo"].ToString()),
                                Propension = reader["propension"].ToString(),
                                Antiguedad = (string.IsNullOrEmpty(reader["antiguedad"].ToString())) ? 0 : int.Parse(reader["antiguedad"].ToString()),
                                LimiteCredito = (string.IsNullOrEmpty(reader["limite_credito"].ToString())) ? 0 : int.Parse(reader["limite_credito"].ToString()),
                                Incremento = (string.IsNullOrEmpty(reader["incremento"].ToString())) ? 0 : int.Parse(reader["incremento"].ToString()),
                                Adicional = reader["adicional"].ToString().Equals("1"),
                                Comentario = reader["comentario"].ToString(),
                                MSI = reader["msi"].ToString(),
                                Agendado = reader["agendado"].ToString().Equals("1"),
                                TipoBase = reader["tipo_base"].ToString(),
                                FechaSanitizacion = reader["fecha_sanitizacion"].ToString(),
                                FechaCapturista = reader["fecha_capturista"].ToString(),
                                NombreCapturista = reader["capturista"].ToString(),
                                Estatus = reader["estatus"].ToString(),
                                Token = reader["token"].ToString(),
                                RespuestaMensaje = reader["respuesta_mensaje"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure (connection, procedure call, or a row that fails to parse) ends
                    // up here. It is logged as an Error and thrown on, so the caller reports an
                    // error rather than a short list.
                    log.RegistraLog("ReportesContext-ReporteCapturaDratarel, Error: " + ex.Message, (int)enumLog.Error);
                    // A bare throw rethrows the same exception object with its original stack
                    // trace. The caller sees where the parse or database error actually happened,
                    // not this line.
                    throw;
                }
                // If nothing was read, this is an empty list and never null.
                return Listado;
            }
        }

        /// <summary>
        /// Same inputs and row mapping as ReporteCapturaDratarel, but it calls sp_reporte_diario.
        /// The same parsing rules apply: costo must be a non-empty integer, and a parse failure
        /// is thrown on.
        /// </summary>
        public List<EstructuraReportes> ReporteDiario(ParametrosReportes ParametrosReportes)
        {
            // The list starts empty. If the procedure returns no rows, the caller gets an empty
            // list, not null.
            List<EstructuraReportes> Listado = new List<EstructuraReportes>();
            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand MySqlCommand = new MySqlCommand();
                try
                {
                    connection.Open();
                    MySqlCommand.Connection = connection;
                    // Only the procedure name differs from ReporteCapturaDratarel. The three
                    // parameters and their names are the same, so both procedures must accept the
                    // same inputs.
                    MySqlCommand.CommandText = "sp_reporte_diario";
                    MySqlCommand.CommandType = CommandType.StoredProcedure;
                    MySqlCommand.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    MySqlCommand.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    MySqlCommand.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    MySqlCommand.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader reader = MySqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // This mapping must stay identical to the one in
                            // ReporteCapturaDratarel, including Token and RespuestaMensaje. A
                            // column added to one method and not the other gives callers different
                            // fields depending on which report they ask for. As there, costo needs
                            // a non-empty integer, and other failed parses are thrown on as well.
                            Listado.Add(new EstructuraReportes()
                            {
                                Folio = reader["folio"].ToString(),
                                Nombre = reader["nombre"].ToString(),
                                Cuenta = (string.IsNullOrEmpty(reader["cuenta"].ToString())) ? 0 : int.Parse(reader["cuenta"].ToString()),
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
                                Saldo = (string.IsNullOrEmpty(reader["saldo"].ToString())) ? 0 : int.Parse(reader["saldo"].ToString()),
                                Propension = reader["propension"].ToString(),
                                Antiguedad = (string.IsNullOrEmpty(reader["antiguedad"].ToString())) ? 0 : int.Parse(reader["antiguedad"].ToString()),
                                LimiteCredito = (string.IsNullOrEmpty(reader["limite_credito"].ToString())) ? 0 : int.Parse(reader["limite_credito"].ToString()),
                                Incremento = (string.IsNullOrEmpty(reader["incremento"].ToString())) ? 0 : int.Parse(reader["incremento"].ToString()),
                                Adicional = reader["adicional"].ToString().Equals("1"),
                                Comentario = reader["comentario"].ToString(),
                                MSI = reader["msi"].ToString(),
                                Agendado = reader["agendado"].ToString().Equals("1"),
                                TipoBase = reader["tipo_base"].ToString(),
                                FechaSanitizacion = reader["fecha_sanitizacion"].ToString(),
                                FechaCapturista = reader["fecha_capturista"].ToString(),
                                NombreCapturista = reader["capturista"].ToString(),
                                Estatus = reader["estatus"].ToString(),
                                Token = reader["token"].ToString(),
                                RespuestaMensaje = reader["respuesta_mensaje"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Like the other methods, this logs the message and throws it on.
                    log.RegistraLog("ReportesContext-ReporteDiario, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
                // Reached only when every row parsed. Any exception leaves the method through the
                // rethrow, so no partial list is ever returned.
                return Listado;
            }
        }

        /// <summary>
        /// Same row mapping as the two reports above, but it filters by Capturista instead of
        /// IdSucursales and calls sp_reporte_captura. It does not read token or respuesta_mensaje,
        /// so Token and RespuestaMensaje are not set on the objects it builds, and the procedure's
        /// result set need not contain those columns. Errors are logged and thrown on.
        /// </summary>
        public List<EstructuraReportes> ReporteCaptura(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Listado = new List<EstructuraReportes>();
            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand MySqlCommand = new MySqlCommand();
                try
                {
                    connection.Open();
                    MySqlCommand.Connection = connection;
                    MySqlCommand.CommandText = "sp_reporte_captura";
                    MySqlCommand.CommandType = CommandType.StoredProcedure;
                    MySqlCommand.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    MySqlCommand.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    MySqlCommand.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;

                    // This parameter replaces @p_id_sucursales, so IdSucursales on the input
                    // object is ignored by this report.
                    MySqlCommand.Parameters.AddWithValue("@p_capturista", ParametrosReportes.Capturista);
                    MySqlCommand.Parameters["@p_capturista"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader reader = MySqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Parsing follows the same rules as the other full reports. Cuenta,
                            // Saldo, Antiguedad, LimiteCredito and Incremento become 0 when empty.
                            // Costo is parsed with no guard, so a null costo stops the whole
                            // report. Adicional and Agendado are true only for the text "1".
                            Listado.Add(new EstructuraReportes()
                            {
                                Folio = reader["folio"].ToString(),
                                Nombre = reader["nombre"].ToString(),
                                Cuenta = (string.IsNullOrEmpty(reader["cuenta"].ToString())) ? 0 : int.Parse(reader["cuenta"].ToString()),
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
                                Saldo = (string.IsNullOrEmpty(reader["saldo"].ToString())) ? 0 : int.Parse(reader["saldo"].ToString()),
                                Propension = reader["propension"].ToString(),
                                Antiguedad = (string.IsNullOrEmpty(reader["antiguedad"].ToString())) ? 0 : int.Parse(reader["antiguedad"].ToString()),
                                LimiteCredito = (string.IsNullOrEmpty(reader["limite_credito"].ToString())) ? 0 : int.Parse(reader["limite_credito"].ToString()),
                                Incremento = (string.IsNullOrEmpty(reader["incremento"].ToString())) ? 0 : int.Parse(reader["incremento"].ToString()),
                                Adicional = reader["adicional"].ToString().Equals("1"),
                                Comentario = reader["comentario"].ToString(),
                                MSI = reader["msi"].ToString(),
                                Agendado = reader["agendado"].ToString().Equals("1"),
                                TipoBase = reader["tipo_base"].ToString(),
                                FechaSanitizacion = reader["fecha_sanitizacion"].ToString(),
                                FechaCapturista = reader["fecha_capturista"].ToString(),
                                NombreCapturista = reader["capturista"].ToString(),
                                Estatus = reader["estatus"].ToString()
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A parse error in any single row stops the whole report. The rows already
                    // read are dropped with the list.
                    log.RegistraLog("ReportesContext-ReporteCaptura, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
                // An empty result set returns an empty list.
                return Listado;
            }
        }

        /// <summary>
        /// Returns one EstructuraReportes per row, but only FechaCapturista and IdEstatus are set.
        /// The procedure therefore only needs to return fecha_capturista and id_estatus, and
        /// callers must not rely on any other property of these objects. It uses the same
        /// date-range and branch inputs as ReporteCapturaDratarel.
        /// </summary>
        public List<EstructuraReportes> ReporteVentas(ParametrosReportes ParametrosReportes)
        {
            List<EstructuraReportes> Listado = new List<EstructuraReportes>();
            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand MySqlCommand = new MySqlCommand();
                try
                {
                    connection.Open();
                    MySqlCommand.Connection = connection;
                    MySqlCommand.CommandText = "sp_reporte_ventas";
                    MySqlCommand.CommandType = CommandType.StoredProcedure;
                    MySqlCommand.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    MySqlCommand.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    MySqlCommand.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    MySqlCommand.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader reader = MySqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Only these two columns are read, so extra columns in the result set
                            // are ignored.
                            Listado.Add(new EstructuraReportes()
                            {
                                FechaCapturista = reader["fecha_capturista"].ToString(),
                                IdEstatus = int.Parse(reader["id_estatus"].ToString())
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("ReportesContext-ReporteVentas, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
                // Returns the list built from every row. If there are no rows, it is empty and not
                // null.
                return Listado;
            }
        }

        public PromedioReporte ObtieneVentas(ParametrosReportes ParametrosReportes)
        {
            PromedioReporte Datos = new PromedioReporte();
            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand MySqlCommand = new MySqlCommand();
                try
                {
                    connection.Open();
                    MySqlCommand.Connection = connection;
                    MySqlCommand.CommandText = "sp_obtiene_ventas";
                    MySqlCommand.CommandType = CommandType.StoredProcedure;
                    MySqlCommand.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    MySqlCommand.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    MySqlCommand.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    MySqlCommand.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    // Tipo is passed through unchanged. Which values the procedure accepts, and
                    // what each one selects, is decided inside sp_obtiene_ventas.
                    MySqlCommand.Parameters.AddWithValue("@p_tipo", ParametrosReportes.Tipo);
                    MySqlCommand.Parameters["@p_tipo"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader reader = MySqlCommand.ExecuteReader())
                    {
                        // Every row overwrites Datos.Promedio, so with several rows the last row's
                        // value wins. For example, rows with 4.5 then 6 leave Promedio at 6.
                        while (reader.Read())
                        {
                            // A DBNull or empty promedio becomes 0, so an average over no matching
                            // data still returns a number. double.Parse uses the current thread
                            // culture. With '.' as the decimal separator, "3.75" becomes 3.75; any
                            // other non-numeric text throws and is logged.
                            Datos.Promedio = (string.IsNullOrEmpty(reader["promedio"].ToString())) ? 0 : double.Parse(reader["promedio"].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.RegistraLog("ReportesContext-ObtieneVentas, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
                // Datos is returned after the reader and connection are disposed; it holds only
                // the parsed double.
                return Datos;
            }
        }

        public PromedioReporte ObtieneIngreso(ParametrosReportes ParametrosReportes)
        {
            PromedioReporte Datos = new PromedioReporte();
            using (MySqlConnection connection = GetConnection())
            {
                MySqlCommand MySqlCommand = new MySqlCommand();
                try
                {
                    connection.Open();
                    MySqlCommand.Connection = connection;
                    MySqlCommand.CommandText = "sp_obtiene_ingreso";
                    MySqlCommand.CommandType = CommandType.StoredProcedure;
                    MySqlCommand.Parameters.AddWithValue("@p_fecha_inicio", ParametrosReportes.FechaInicio);
                    MySqlCommand.Parameters["@p_fecha_inicio"].Direction = ParameterDirection.Input;

                    MySqlCommand.Parameters.AddWithValue("@p_fecha_fin", ParametrosReportes.FechaFin);
                    MySqlCommand.Parameters["@p_fecha_fin"].Direction = ParameterDirection.Input;

                    // Date range and branch parameters use the same names as in the other methods.
                    // The procedure must declare parameters with these names.
                    MySqlCommand.Parameters.AddWithValue("@p_id_sucursales", ParametrosReportes.IdSucursales);
                    MySqlCommand.Parameters["@p_id_sucursales"].Direction = ParameterDirection.Input;

                    using (MySqlDataReader reader = MySqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // As in ObtieneVentas, each row replaces the previous value. Only the
                            // last row's promedio reaches the caller, and an empty or null value
                            // gives 0.
                            Datos.Promedio = (string.IsNullOrEmpty(reader["promedio"].ToString())) ? 0 : double.Parse(reader["promedio"].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message carries this method's name, so logged errors can be told apart
                    // from ObtieneVentas, which has the same structure.
                    log.RegistraLog("ReportesContext-ObtieneIngreso, Error: " + ex.Message, (int)enumLog.Error);
                    throw;
                }
                // Always a non-null object when no exception was thrown. If the query returned no
                // rows, Promedio is whatever PromedioReporte's constructor leaves it as.
                return Datos;
            }
        }
    }
}
