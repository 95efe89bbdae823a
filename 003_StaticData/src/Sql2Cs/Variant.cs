/*
 * Wraps a value of type T together with a null flag, so a stored value can be told apart from a
 * missing one. Id is the same wrapper with T fixed to long.
 */
namespace Sql2Cs
{
    public class Variant<T>
    {
        /// <summary>
        /// Holds default(T) when the parameterless constructor is used.
        /// </summary>
        private T m_val;
        private bool m_isNull;

        public T Value
        {
            get
            {
                return m_val;
            }
            set
            {
                // Assigning any value, even default(T), clears the null flag.
                m_isNull = false;
                m_val = value;
            }
        }

        public bool IsNull
        {
            get
            {
                return m_isNull;
            }
            set
            {
                // Setting this to true keeps the stored value, so only the flag changes.
                m_isNull = value;
            }
        }


        public Variant(T val)
        {
            m_val = val;
            m_isNull = false;
        }

        public Variant()
        {
            m_isNull = true;
        }
    }

    public class Id : Variant<long>
    {
        public Id(long val) : base(val)
        {
        }
    }
}
