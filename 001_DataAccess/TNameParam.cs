/*
 * Keeps names and values in public static fields that any code in the process can read or
 * overwrite at run time.
 */
namespace DataAccess
{
    public class TNameParam
    {
        /// <summary>
        /// Each value is a prefix, current or store, then a dot and a name. T_chungtu, T_pshdxn and
        /// T_pstonkho have Store counterparts below that differ only in the prefix.
        /// </summary>
        public static string T_dmbenhnhan = "current.dmbenhnhan";
        public static string T_qtdieutri = "current.qtdieutri";
        public static string T_bnnoitru = "current.bnnoitru";
        public static string T_chungtu = "current.chungtu";
        public static string T_pshdxn = "current.pshdxn";
        public static string T_pstonkho = "current.pstonkho";
        public static string T_capsoct = "current.capsoct";
        public static string T_bangtemp = "current.tkdatatemp";
        public static string T_psdangky = "current.psdangky";
        public static string T_kehoach = "current.kehoach";
        public static string T_pskehoachct = "current.pskehoachct";

        /// <summary>
        /// These start empty and are ordinary static fields, not readonly, so what they hold
        /// depends on whatever other code last assigned them.
        /// </summary>
        public static string strMadvCP = "";
        public static string strMaKhoCP = "";
        public static string strMaKhoCPCha = "";
        public static string strTenMay = "";
        public static string strUserName = "";
        public static string T_chungtuStore = "store.chungtu";
        public static string T_pshdxnStore = "store.pshdxn";
        public static string T_pstonkhoStore = "store.pstonkho";
    }
}
