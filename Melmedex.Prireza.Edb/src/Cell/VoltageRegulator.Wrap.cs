/*
 * Exposes a voltage regulator's settings through native EDBVoltageRegulator_ calls. Value
 * arguments are cast to double on the way in, double results are cast back to Value on the way
 * out, and each result passes through EDBExceptionThrowingClass.HandleErrors. Create builds a new
 * regulator in a given layout; the other methods read or write one setting on the existing native
 * object through its EDBHandle.
 */
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Utility;
using System.IO;

namespace Melmedex.Prireza.Edb.Cell
{
    public partial class VoltageRegulator : Connectable
    {
        #region Public Method

        #region Create
        /// <summary>
        /// Uses the layout's handle to place the regulator and casts each Value to double; a null
        /// layout throws before the native call.
        /// </summary>
        public static VoltageRegulator Create(
            Layout layout, string name, bool active, Value voltage, Value lrc, Value lrp)
        {
            return EDBExceptionThrowingClass.HandleErrors(new VoltageRegulator(
                EDBVoltageRegulator_Create(layout.EDBHandle, name, active, (double)voltage, (double)lrc, (double)lrp)));
        }

        /// <summary>
        /// The name arrives through the capturer's ASCII callback and is read from
        /// StringReturnValue after the call.
        /// </summary>
        public string GetName()
        {
            NonNullReturnValueCapturer rvc = new NonNullReturnValueCapturer();
            EDBVoltageRegulator_GetName(EDBHandle, rvc.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(rvc.StringReturnValue);
        }

        public bool SetName(string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_SetName(EDBHandle, name));
        }

        public bool IsActive()
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_IsActive(EDBHandle));
        }

        public bool SetIsActive(bool active)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_SetIsActive(EDBHandle, active));
        }

        /// <summary>
        /// Native code returns a plain double, which an explicit cast turns into Value; SetVoltage
        /// does the reverse.
        /// </summary>
        public Value GetVoltage()
        {
            return (Value)EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_GetVoltage(EDBHandle));
        }

        public bool SetVoltage(Value voltage)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_SetVoltage(EDBHandle, (double)voltage));
        }

        public Value GetLoadRegulationCurrent()
        {
            return (Value)EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_GetLoadRegulationCurrent(EDBHandle));
        }

        public bool SetLoadRegulationCurrent(Value lrc)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_SetLoadRegulationCurrent(EDBHandle, (double)lrc));
        }

        public Value GetLoadRegulationPercent()
        {
            return (Value)EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_GetLoadRegulationPercent(EDBHandle));
        }

        public bool SetLoadRegulationPercent(Value lrp)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_SetLoadRegulationPercent(EDBHandle, (double)lrp));
        }

        /// <summary>
        /// Wraps the returned native pin handle with PadstackInstance.Create; GetNegRemoteSensePin
        /// works the same way.
        /// </summary>
        public PadstackInstance GetPosRemoteSensePin()
        {
            return EDBExceptionThrowingClass.HandleErrors(
                PadstackInstance.Create(EDBVoltageRegulator_GetPosRemoteSensePin(EDBHandle)));
        }

        /// <summary>
        /// Only the pin's handle is passed on; a null posPin throws before the native call.
        /// </summary>
        public bool SetPosRemoteSensePin(PadstackInstance posPin)
        {
            var hpinHdl = posPin.EDBHandle;
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_SetPosRemoteSensePin(EDBHandle, hpinHdl));
        }

        public PadstackInstance GetNegRemoteSensePin()
        {
            return EDBExceptionThrowingClass.HandleErrors(
                PadstackInstance.Create(EDBVoltageRegulator_GetNegRemoteSensePin(EDBHandle)));
        }

        /// <summary>
        /// Mirrors SetPosRemoteSensePin for the negative pin and passes only its handle.
        /// </summary>
        public bool SetNegRemoteSensePin(PadstackInstance negPin)
        {
            var ppinHdl = negPin.EDBHandle;
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVoltageRegulator_SetNegRemoteSensePin(EDBHandle, ppinHdl));
        }
        #endregion

        #endregion
    }
}
