/*
 * Exceptions for SQLite failures that carry the result code. The not-null variant can also report
 * which mapped columns of an object are null although declared non-nullable. Instances come from
 * the static New factories, because the constructors are protected.
 */
namespace SQLite4Unity3d
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SQLiteException : Exception
    {
        public SQLite3.Result Result { get; private set; }

        protected SQLiteException (SQLite3.Result r, string message) : base(message)
        {
            Result = r;
        }

        public static SQLiteException New(SQLite3.Result r, string message)
        {
          return new SQLiteException(r, message);
        }
    }

    public class NotNullConstraintViolationException : SQLiteException
    {
        public IEnumerable<TableMapping.Column> Columns { get; protected set; }

        protected NotNullConstraintViolationException (SQLite3.Result r, string message) 
            : this(r, message, null, null)
        {

        }

        protected NotNullConstraintViolationException (SQLite3.Result r, string message, TableMapping mapping, object obj)
            : base (r, message) 
        {
            if (mapping != null && obj != null)
            {
                // This is a deferred LINQ query, so the values are read from obj when Columns is
                // enumerated, not here. Columns stays null if mapping or obj is null.
                this.Columns = from c in mapping.Columns
                                where !c.IsNullable && c.GetValue(obj) == null
                                select c;
            }
        }

        /// <summary>
        /// Hides the base New, so calling New on this type returns the derived exception.
        /// </summary>
        public static new NotNullConstraintViolationException New(SQLite3.Result r, string message)
        {
          return new NotNullConstraintViolationException(r, message);
        }

        public static NotNullConstraintViolationException New (SQLite3.Result r, String message, TableMapping mapping, object obj)
        {
            return new NotNullConstraintViolationException (r, message, mapping, obj);
        }

        /// <summary>
        /// Copies the result code and message of an existing exception into the richer not-null
        /// exception.
        /// </summary>
        public static NotNullConstraintViolationException New (SQLiteException exception, TableMapping mapping, object obj)
        {
            return new NotNullConstraintViolationException (exception.Result, exception.Message, mapping, obj);
        }
    }
}
