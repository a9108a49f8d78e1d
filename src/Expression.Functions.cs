using System;

namespace WELDEREN
{
    public partial class Expression
    {
        private bool EvalFunction(ref double AValue, ref string AText)
        {
            throw new NotImplementedException();
        }
    }
}
