/*
 * Declares four integer-backed enums, each fixing the numeric value behind its named members.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;

namespace MailImport
{
    /// <summary>
    /// StepKind has no member worth 0, so default(StepKind) holds an unnamed value.
    /// </summary>
    public enum StepKind
    {
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4,
        Step5 = 5,
        Step30 = 30,
        Step40 = 40
    }

    /// <summary>
    /// Several values combine others' bits, e.g. Flag3 = 1|2, so a bitwise test for Flag1 also
    /// matches Flag3, Flag5, Flag9 and Flag17.
    /// </summary>
    public enum FlagSet
    {
        Flag1 = 1,
        Flag3 = 3,
        Flag5 = 5,
        Flag9 = 9,
        Flag17 = 17,
        Flag32 = 32,
        Flag96 = 96,
        Flag160 = 160,
        Flag288 = 288,
        Flag256 = 256,
        Flag1024 = 1024,
        Flag2048 = 2048,
        Flag6144 = 6144,
        Flag8192 = 8192,
        /// <summary>
        /// Flag24576 through Flag532480 each add 8192 to one higher bit, e.g. 8192|16384.
        /// </summary>
        Flag24576 = 24576,
        Flag40960 = 40960,
        Flag73728 = 73728,
        Flag139264 = 139264,
        Flag270336 = 270336,
        Flag532480 = 532480,
        Flag1048576 = 1048576,
        Flag2097152 = 2097152
    }

    public enum Mode
    {
        Zero = 0,
        One = 1,
        Thirty = 30,
        Forty = 40
    }

    public enum Level
    {
        Zero = 0,
        /// <summary>
        /// Implicit values run consecutively, One = 1 through Four = 4.
        /// </summary>
        One,
        Two,
        Three,
        Four
    }
}
