using System.Collections.Generic;

namespace BranoNo.Configuration
{
    /// <summary>
    /// 23-01-2025 klasa obsługująca dodatkowe parametry
    /// </summary>
    public class Dynamic_Parameter
    {
        public string Name { get; set; }
        /// <summary>
        /// Typed dynamic, so member access on Value is bound only at run time.
        /// </summary>
        public dynamic Value { get; set; }

        
    }
    /// <summary>
    /// Holds extra named settings; List may be null until assigned.
    /// </summary>
    public class Dynamic_Parameters
    {
        public List<Dynamic_Parameter> List { get; set; } // lista dynamicznych parametrów
    }
}
