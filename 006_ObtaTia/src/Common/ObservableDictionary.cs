using System.Collections.Generic;

namespace ObtaTia.Common
{
    /// <summary>
    /// The page's DefaultViewModel: values by key.
    /// </summary>
    public class ObservableDictionary : Dictionary<string, object>
    {
    }
}
