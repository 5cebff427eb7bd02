/*
 * Filter for toolchain terms. It logs every given term, then passes only when the Tcompiler value
 * is exactly "GCC". Toutput is logged but never checked.
 */
using System.Collections.Generic;
using System.Text;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.DataModel.Model.Filter
{
    public class ToolChainFilter : IFilter
    {
        private readonly Dictionary<string, string> _attribDic;
        public ToolChainFilter(Dictionary<string, string> attribDic)
        {
            _attribDic = attribDic;
        }

        public static List<string> Terms
        {
            get
            {
                return new List<string>()
                {
                    "Tcompiler",
                    "Toutput"
                };
            }
        }

        public bool Resolve()
        {
            Log();
            // The comparison is case-sensitive, so "gcc" fails. Indexing throws
            // KeyNotFoundException when the dictionary has no Tcompiler key.
            if (_attribDic["Tcompiler"] == "GCC")
            {
                return true;
            }
            return false;
        }

        private void Log()
        {
            var str = new StringBuilder();
            foreach (var keyValuePair in _attribDic)
            {
                str.Append(string.Format("{0}:{1} ", keyValuePair.Key, keyValuePair.Value));
            }
            AcmeStatusInfoLogger.Info(string.Format("ToolChain terms- \"{0}\"", str.ToString()));
        }
    }
}
