/*
 * Declares the enumerations a Box storage client uses for collaboration roles and statuses, group
 * and user roles, user and object status, shared-link access and sync state. Every enum here
 * starts with an Unknown member at 0, so a field left unset reads as unknown rather than as a real
 * role or state.
 */
using System.Security.Cryptography;
using SBBoxDataStorage;

namespace SBBoxDataStorage
{
    /// <summary>
    /// Roles take values 0 to 7 in listed order, e.g. bcrPreviewerUploader is 5, bcrViewerUploader
    /// 6 and bcrCoOwner 7.
    /// </summary>
    public enum TSBBoxCollaborationRole
    { 
        bcrUnknown,                  
        bcrEditor,                   
        bcrViewer,                   
        bcrPreviewer,                
        bcrUploader,                 
        bcrPreviewerUploader,        
        bcrViewerUploader,           
        bcrCoOwner                   
    }
 
    public enum TSBBoxCollaborationStatus
    { 
    	bcsUnknown,                  
	    bcsPending,                  
	    bcsRejected,                 
	    bcsAccepted                  
    }

    public enum TSBBoxGroupRole
    { 
    	bgrUnknown,                  
	    bgrMember,                   
	    bgrAdmin                     
    }

    public enum TSBBoxObjectStatus
    { 
    	bosUnknown,                  
	    bosActive,                   
	    bosTrashed                   
    }

    public enum TSBBoxSharedLinkAccess
    { 
    	bslUnknown,                  
	    bslOpen,                     
	    bslCollaborators,            
	    bslCompany                   
    }

    public enum TSBBoxSyncState
    { 
    	bssUnknown,                  
	    bssNotSynced,                
	    bssPartiallySynced,          
	    bssSynced                    
    }

    public enum TSBBoxUserRole
    { 
    	burUnknown,                  
	    burAdmin,                    
	    burCoadmin,                  
	    burUser                      
    }

    public enum TSBBoxUserStatus
    { 
    	busUnknown,                  
	    busActive,                   
	    busInactive                  
    }
}
