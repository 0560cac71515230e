/*
 * Wraps System.Diagnostics.Trace so that every public output method funnels into Write, which
 * emits nothing unless the enabled flag is set. Write puts a prefix from GetPrefix in front of the
 * text and passes the category along with it. The prefix holds the current managed thread id in
 * hex, then the module and method. The format-string overloads check the flag before formatting,
 * so a disabled trace never calls String.Format. The other overloads build their text first and
 * let Write drop it.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;

namespace Bratazo.Diagnostics
{
    /// <summary>
    /// While Enabled, every output method writes one line, prefixed with the thread, module and
    /// method, to System.Diagnostics.Trace under the trace's category.
    /// </summary>
    public class Trace
    {
        private bool _enabled = false;
        /// <summary>
        /// Chains to the three-argument constructor with tracing off, so a trace made this way
        /// writes nothing until Enabled is set.
        /// </summary>
        public Trace(String category, String module): this(category, module, false ) { }

        String _category = "";
        String _module = "";
        public Trace(String category, String module, bool enabled)
        {
            _category = category;
            _module = module;
            _enabled = enabled;
        }

        public bool Enabled {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public void Separator()
        {
            Write(null, "----------------------------------------");
        }

        public void WriteLine(string message)
        {
            Write(null, message);
        }

        public void WriteLine(string method, string message)
        {
            Write(method, message);
        }

        /// <summary>
        /// Checking the flag here as well as in Write skips formatting entirely when disabled;
        /// overloads without this check still run Convert.ToString or string concatenation before
        /// Write discards the result.
        /// </summary>
        public void WriteLine(String method, String formatString, params object[] args)
        {
            if (_enabled) Write(method, GetFormattedString(formatString, args));
        }

        public void WriteLine(String method, Object value)
        {
            Write(method, Convert.ToString(value));
        }

        /// <summary>
        /// Convert.ToString on an exception gives its ToString output, so the line carries the
        /// type, message and stack trace, not just the message.
        /// </summary>
        public void WriteLine(String method, Exception exception)
        {
            Write(method, Convert.ToString(exception));
        }

        public void WriteLine(Object value)
        {
            Write(null, Convert.ToString(value));
        }

        public void Enter(String methodName)
        {
            Write(methodName, "Enter");
        }

        public void Enter(String methodName, String message)
        {
            Write(methodName, "Enter: " + message);
        }

        public void Enter(String methodName, Object value)
        {
            Write(methodName, "Enter: " + Convert.ToString(value));
        }

        public void Enter(String methodName, String formatString, params Object[] args)
        {
            if (_enabled) Write(methodName, "Enter: " + GetFormattedString(formatString, args));
        }

        public void Leave(String methodName)
        {
            Write(methodName, "Leave");
        }

        public void Leave(String methodName, String message)
        {
            Write(methodName, "Leave: " + message);
        }

        public void Leave(String methodName, Object value)
        {
            Write(methodName, "Leave: " + Convert.ToString(value));
        }

        public void Leave(String methodName, String formatString, params Object[] args)
        {
            if (_enabled) Write(methodName, "Leave: " + GetFormattedString(formatString, args));
        }

        /// <summary>
        /// Single exit point for all output; the category is passed as the second argument, so
        /// listeners receive it as the line's category rather than as part of the text.
        /// </summary>
        private void Write(String methodName, String text)
        {
            if (_enabled)
            {
                System.Diagnostics.Trace.WriteLine(GetPrefix(methodName) + text, _category);
            }
        }

        private String GetFormattedString(String formatString, params Object[] args)
        {
            // Return an empty string if the formatString is null or empty
            if (String.IsNullOrEmpty(formatString))
            {
                return String.Empty;
            }

            // Simply return the whole string if there are no arguments
            if (null == args)
            {
                // With args explicitly null, braces are not processed, so "{0}" is written
                // literally as "{0}".
                return formatString;
            }

            // Fish out any entries in the args array that are null and
            // replace by the string "null"
            for (int j = 0; j < args.Length; j++ )
            {
                // The replacement is made in place, so an array the caller passed directly comes
                // back with "NULL" strings in those slots.
                if (null == args[j])
                {
                    args[j] = "NULL";
                }
            }

            // now handle any processing
            try
            {
                // A mismatched format, e.g. "{1}" with one argument, makes String.Format throw,
                // and the catch below turns that into readable text instead of letting tracing
                // fail the caller.
                formatString = String.Format(formatString, args);
            }
            catch( Exception exception )
            {
                StringBuilder sb = new StringBuilder( " args = [" );
                for( int j = 0; j < args.Length; j++ )
                {
                    sb.Append( " " );
                    sb.Append( j.ToString( ) );
                    sb.Append( ": " );
                    if( null == args[j] )
                    {
                        sb.Append( "NULL" );
                    }
                    else
                    {
                        sb.Append( args[j].ToString( ) );
                    }
                    sb.Append( " " );
                }
                sb.Append( "]" );
                // For "{1}" with one argument "x" this yields "TraceException: formatString =
                // '{1}'  args = [ 0: x ] - exception.Message = '...'".
                formatString = "TraceException: formatString = '" + formatString + "' " + sb.ToString( ) + " - exception.Message = '" + exception.Message + "'";
            }

            return formatString;
        }

        /// <summary>
        /// Thread 10, module "Main", method "Load" gives "0xa   [Main.Load]  "; with only the
        /// module it gives "0xa   [Main]  ", and with neither it gives just "0xa   ".
        /// </summary>
        private String GetPrefix(String methodName)
        {
            bool hasModule  = !String.IsNullOrEmpty(_module);
            bool hasMethod  = !String.IsNullOrEmpty(methodName);

            StringBuilder sb = new StringBuilder();
            sb.Append("0x");
            sb.Append(Thread.CurrentThread.ManagedThreadId.ToString("x"));
            sb.Append("   ");

            if (!hasModule && !hasMethod)
            {
                return sb.ToString();
            }

            sb.Append("[");

            if (hasModule)
            {
                sb.Append(_module);
            }

            if (hasMethod)
            {
                if( hasModule )
                {
                    sb.Append(".");
                }
                sb.Append(methodName);
            }

            sb.Append("]  ");

            return sb.ToString();
        }
    }
}
