/*
 * Supplies the account id: on each read, a non-empty id from garvoVoIdentityManager replaces the
 * cached one, even a set one; otherwise one random Guid is generated and kept.
 */
using System;

public class AccountInformationHolder : zfMonoBehaviourSingleton<AccountInformationHolder>
{
    private Guid _id = Guid.Empty;

    public Guid Id
    {
        get
        {
			if(_id == Guid.Empty || (_id!=garvoVoIdentityManager.Instance.garvoVoId && garvoVoIdentityManager.Instance.garvoVoId!=Guid.Empty)){
				_id = garvoVoIdentityManager.Instance.garvoVoId;
			}
			if(_id == Guid.Empty){
				_id = Guid.NewGuid();
			}
            return _id;
        }
        set
        {
            _id = value;
        }

    }

}
