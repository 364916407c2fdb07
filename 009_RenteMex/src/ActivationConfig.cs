/*
 * Holds two public defaults: a display flag set to true and a label taken from StringConstants.
 */
using DraveZo;

namespace RenteMex
{
    public class ActivationConfig
    {
        public bool bShowActivationCheckBox = true;
        public string activationLabel = StringConstants.STR_ACTIVATEVELLEVIO;
    }
}
