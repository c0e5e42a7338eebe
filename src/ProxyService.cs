using System.Text;
using HttpProxyLib;
using SysaTro.SMSArsenal;

namespace SysaTro
{
    public class ProxyService
    {
        public static AuthUserAnswer AuthUser(string login,string pass)
        {
            Requests req = Requests.getTreamsUIs();
            byte[] res = req.Get_StreamUI(Consts.ProxyGate, Consts.ProxyAddress + Consts.ProxyLocation + "api/contact/authuser.aspx?login=" + login + "&passwordHash=" + pass, null, null, null);
            return Utils.DeserializeObject<AuthUserAnswer>(System.Text.UTF8Encoding.UTF8.GetString(res));
        }

        public static ValidateUserAnswer ValidateUser(string phone, string code)
        {
            Requests req = Requests.getTreamsUIs();
            byte[] res = req.Get_StreamUI(Consts.ProxyGate, Consts.ProxyAddress + Consts.ProxyLocation + "api/contact/validateuser.aspx?phone=" + phone + "&code=" + code, null, null, null);
            return Utils.DeserializeObject<ValidateUserAnswer>(System.Text.UTF8Encoding.UTF8.GetString(res));
        }
        public static GetContactsAnswer GetContacts()
        {
            Requests req = Requests.getTreamsUIs();
            byte[] res = req.Get_StreamUI(Consts.ProxyGate, Consts.ProxyAddress + Consts.ProxyLocation + "api/contact/getusercontacts.aspx?login=" + MainActivity.appset.Login + "&passwordHash=" + MainActivity.appset.Password, null, null, null);
            return Utils.DeserializeObject<GetContactsAnswer>(System.Text.UTF8Encoding.UTF8.GetString(res));
        }
        public static RegisterUserAnswer RegisterUser(string phone)
        {
            Requests req = Requests.getTreamsUIs();
            byte[] res = req.Get_StreamUI(Consts.ProxyGate, Consts.ProxyAddress + Consts.ProxyLocation + "api/contact/registeruser.aspx?phone=" + phone, null, null, null);
            return Utils.DeserializeObject<RegisterUserAnswer>(System.Text.UTF8Encoding.UTF8.GetString(res));
        }
    }
}
