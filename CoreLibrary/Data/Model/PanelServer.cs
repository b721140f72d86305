/*
 * Named server entry with a URL; converting it to a string gives the name alone.
 */
using System;

namespace CoreLibrary.Data.Model
{
    public class PanelServer
    {
        public string Name { get; set; }
        public string URL { get; set; }
       
        /// <summary>
        /// True only for the exact name "Custom", the key PanelServerManager uses for its user-set
        /// entry. A null Name throws.
        /// </summary>
        public Boolean IsCustom
        {
            get
            {
                return Name.Equals("Custom");
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
