/*
 * Holds a layer value and an optional tag, both set once in the constructor and exposed read-only.
 */
using MITEVEX.VCom;

namespace EVVARIO.ViewModels
{
    public class ScanParameter
    {
        private readonly e_VComLayer m_Layer;
        private readonly string m_SoftwareTag;

        /// <summary>
        /// Callers that omit tag leave SoftwareTag null.
        /// </summary>
        public ScanParameter(e_VComLayer layer, string tag = null)
        {
            this.m_Layer = layer;
            this.m_SoftwareTag = tag;
        }

        public e_VComLayer Layer => this.m_Layer;

        public string SoftwareTag => this.m_SoftwareTag;
    }
}
