using System;

namespace Nsoftware.SecureBlackbox
{
    /// <summary>
    /// Provides detailed information about a particular user's progress in the AAA sequence.
    /// </summary>
    [ConfigClass("AuthInfo", 9729, "")]
    public class AuthInfo : ConfigObject
    {

        
        protected internal string userID;
        
        protected internal string state;
        
        protected internal string authMethod;
        
        protected internal string authMethodPars;
        
        protected internal string completedMethods;
        
        protected internal string remainingMethods;
        
        protected internal int lastAuthResult;
        
        protected internal string lastAuthMessage;

        /// <summary>
        /// Copies every field through the source's public getters. A source that is not an AuthInfo
        /// goes to RaiseInvalidTypecast before any field is touched.
        /// </summary>
        public override void Assign(ConfigObject source)
        {
            if (!((object) source is AuthInfo))
            {
                CommonUtils.RaiseInvalidTypecast();
            }
            this.userID = (source as AuthInfo).UserID;
            this.state = (source as AuthInfo).State;
            this.authMethod = (source as AuthInfo).AuthMethod;
            this.authMethodPars = (source as AuthInfo).AuthMethodPars;
            this.completedMethods = (source as AuthInfo).CompletedMethods;
            this.remainingMethods = (source as AuthInfo).RemainingMethods;
            this.lastAuthResult = (source as AuthInfo).LastAuthResult;
            this.lastAuthMessage = (source as AuthInfo).LastAuthMessage;
        }

        /// <summary>Returns a new instance of the class. Used internally.</summary>
        /// <returns>A new instance of the class.</returns>
        public override ConfigObject NewInstance()
        {
            ConfigObject result;
            result = new AuthInfo();
            return result;
        }

        /// <summary>Returns the UserID associated with these level properties.</summary>
        /// <returns>The UserID associated with these level properties.</returns>
        public string GetUserID()
        {
            string result;
            result = this.userID;
            return result;
        }

        /// <summary>Returns the current level's name.</summary>
        /// <returns>The current level's name.</returns>
        public string GetState()
        {
            string result;
            result = this.state;
            return result;
        }

        /// <summary>Returns the authentication method for the current level.</summary>
        /// <returns>The authentication method for the current level.</returns>
        public string GetAuthMethod()
        {
            string result;
            result = this.authMethod;
            return result;
        }

        /// <summary>Returns the authentication method parameters for the current level.</summary>
        /// <returns>The authentication method parameters for the current level.</returns>
        public string GetAuthMethodPars()
        {
            string result;
            result = this.authMethodPars;
            return result;
        }

        /// <summary>Returns the list of authentication methods the user had already completed.</summary>
        /// <returns>The list of authentication methods the user had already completed.</returns>
        public string GetCompletedMethods()
        {
            string result;
            result = this.completedMethods;
            return result;
        }

        /// <summary>Returns the list of remaining authentication methods the user still has to complete.</summary>
        /// <returns>The list of remaining authentication methods the user still has to complete.</returns>
        public string GetRemainingMethods()
        {
            string result;
            result = this.remainingMethods;
            return result;
        }

        /// <summary>Returns the result of the last authentication attempt.</summary>
        /// <returns>The result of the last authentication attempt.</returns>
        public int GetLastAuthResult()
        {
            int result;
            result = this.lastAuthResult;
            return result;
        }

        /// <summary>Returns the message that was returned by the last authentication method.</summary>
        /// <returns>The message that was returned by the last authentication method.</returns>
        public string GetLastAuthMessage()
        {
            string result;
            result = this.lastAuthMessage;
            return result;
        }

        /// <summary>A log of the user's progress through the authentication methods.</summary>
        /// <returns>A log of the user's progress through the authentication methods.</returns>
        public string GetAuthLog()
        {
            // The log is not stored on this object. It is rebuilt from the serialized state text
            // on every call, so each read parses the state again.
            UserAuthState authState;
            string result;
            result = "";
            // An empty state has nothing to parse, so the result stays an empty string and no
            // UserAuthState is created.
            if (!SBStrUtils.__Global.StringIsEmpty(this.state))
            {
                authState = new UserAuthState();
                try
                {
                    {
                        // The result is assigned only after both Load and the AuthLog read
                        // succeed. If either one throws, the method returns the empty string.
                        authState.Load(this.state);
                        result = authState.AuthLog;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The finally block releases the temporary UserAuthState whether parsing
                    // succeeded or failed. It goes through an object local because FreeAndNil
                    // takes its argument by ref.
                    object p;
                    p = authState;
                    CommonUtils.FreeAndNil(ref p);
                    authState = (UserAuthState) p;
                }
            }
            return result;
        }

        /// <summary>Creates an instance of the class.</summary>
        public AuthInfo()
        {
            // Every text field starts as an empty string rather than null, so callers such as
            // GetAuthLog can test for emptiness without a null check.
            this.userID = "";
            this.state = "";
            this.authMethod = "";
            this.authMethodPars = "";
            this.completedMethods = "";
            this.remainingMethods = "";
            // Stays -1 until a value is assigned, which marks it apart from any result actually
            // recorded.
            this.lastAuthResult = -1;
            this.lastAuthMessage = "";
        }

        /// <summary>Registers the class in RTTI storage.</summary>
        public override void RegisterClass()
        {
            base.RegisterClass();
        }

        /// <summary>The UserID associated with these level properties.</summary>
        public string UserID
        {
            get
            {
                AuthInfo self = this;
                return self.GetUserID();
            }
        }

        /// <summary>The current level's name.</summary>
        public string State
        {
            get
            {
                AuthInfo self = this;
                return self.GetState();
            }
        }

        /// <summary>The authentication method for the current level.</summary>
        public string AuthMethod
        {
            get
            {
                AuthInfo self = this;
                return self.GetAuthMethod();
            }
        }

        /// <summary>The authentication method parameters for the current level.</summary>
        public string AuthMethodPars
        {
            get
            {
                AuthInfo self = this;
                return self.GetAuthMethodPars();
            }
        }

        /// <summary>The list of authentication methods the user had already completed.</summary>
        public string CompletedMethods
        {
            get
            {
                AuthInfo self = this;
                return self.GetCompletedMethods();
            }
        }

        /// <summary>The list of remaining authentication methods the user still has to complete.</summary>
        public string RemainingMethods
        {
            get
            {
                AuthInfo self = this;
                return self.GetRemainingMethods();
            }
        }

        /// <summary>The result of the last authentication attempt.</summary>
        public int LastAuthResult
        {
            get
            {
                AuthInfo self = this;
                return self.GetLastAuthResult();
            }
        }

        /// <summary>The message that was returned by the last authentication method.</summary>
        public string LastAuthMessage
        {
            get
            {
                AuthInfo self = this;
                return self.GetLastAuthMessage();
            }
        }

        /// <summary>A log of the user's progress through the authentication methods.</summary>
        public string AuthLog
        {
            get
            {
                AuthInfo self = this;
                return self.GetAuthLog();
            }
        }
    }
}
