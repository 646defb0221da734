/*
 * Wraps API results: ResultadoOK carries one value under Result, and ResultadoExcepcion pairs an
 * error value with a message, both typed by the caller.
 */
namespace Api.Models
{
    public class Respuestas
    {
        public class ResultadoOK<T>
        {
            public T Result { get; set; }

            public ResultadoOK(T result)
            {
                Result = result;
            }
        }

        public class ResultadoExcepcion<T1, T2>
        {
            public T1 Error { get; set; }
            public T2 Message { get; set; }

            public ResultadoExcepcion(T1 error, T2 message)
            {
                Error = error;
                Message = message;
            }
        }
    }
}
