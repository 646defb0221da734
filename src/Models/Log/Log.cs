/*
 * Writes log messages to the console; the enumLog.Error value is 3.
 */
using System;

namespace Api.Models.Log
{
    public class Log
    {
        public void RegistraLog(string mensaje, int tipo)
        {
            Console.WriteLine(mensaje);
        }
    }

    public enum enumLog
    {
        Error = 3
    }
}
