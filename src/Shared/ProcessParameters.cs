using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// A named value handed to a report class, or handed back by it.
    /// </summary>
    public class ProcessParameter
    {
        /// <summary>
        /// Creates a parameter with its name and value.
        /// </summary>
        public ProcessParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// The parameter's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The parameter's value; a report class may set it to hand a result back.
        /// </summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// The parameters of one call, in the order they were added.
    /// </summary>
    public class ProcessParameters
    {
        private List<ProcessParameter> parameters = new List<ProcessParameter>();

        /// <summary>
        /// Adds a parameter.
        /// </summary>
        public void Add(ProcessParameter processParameter)
        {
            parameters.Add(processParameter);
        }

        /// <summary>
        /// Removes every parameter.
        /// </summary>
        public void Clear()
        {
            parameters.Clear();
        }

        /// <summary>
        /// The first parameter of that name, or null when there is none.
        /// </summary>
        public ProcessParameter Item(string name)
        {
            return parameters.Find(parameter => parameter.Name == name);
        }

        /// <summary>
        /// The first parameter of that name, or null when there is none.
        /// </summary>
        [IndexerName("Parameter")]
        public ProcessParameter this[string name]
        {
            get { return Item(name); }
        }
    }
}
