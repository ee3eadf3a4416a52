/*
 * Keeps a list of wrapped users and moves it to and from files or streams, either the whole list
 * (password-protected, through a temporary TElUniversalUsers container) or one user at a time as
 * the raw bytes from UserToChain. FUsers is the list the component owns; FInternalList points at
 * FUsers or is null, and the per-user and save methods raise an error while it is null. Load and
 * LoadFromStream clear FUsers and point FInternalList back at it. The nested TAuto singleton
 * supplies class information, creates instances and routes registration to the static helpers.
 */
using System;

using SBUsers;

namespace SecureBlackbox
{
  [IPPBClass("UserManager", 285, "")]
  public class TElUserManagerComponent : TElBaseCMPComponent
  {
    /// <summary>
    /// The list this component owns, created in the constructor and freed in BeforeDestruction;
    /// callers' lists are copied into it rather than stored.
    /// </summary>
    protected TElUniversalUserList FUsers;
    /// <summary>
    /// Either FUsers or null, and null only after Users is set to null; it is the list the per-user
    /// methods index into.
    /// </summary>
    protected TElUniversalUserList FInternalList;
    /// <summary>
    /// Set only when the owner passed to the constructor is a TElCustomUniversalUserListIO;
    /// otherwise it stays null.
    /// </summary>
    protected TElCustomUniversalUserListIO FIOComponent;
    protected string FTempPath;

    public TElUniversalUserList _Get_Users()
    {
      TElUniversalUserList retval = FInternalList;
      return retval;
    } /* TElUserManagerComponent._Get_Users */

    public void _Set_Users(TElUniversalUserList Value)
    {
      // FInternalList can only be FUsers or null, so passing FUsers itself, or null while already
      // null, changes nothing.
      if ((object)Value != (object)FInternalList)
      {
        if (Value != null)
        {
          // Copies Value's contents into the owned list, so later changes to Value do not reach
          // this component.
          FUsers.Assign(Value);
          FInternalList = FUsers;
        }
        else
          {
            // The users are cleared and FInternalList is set to null, so the per-user and save
            // methods raise the empty-list error until Users is set again or a Load runs.
            FUsers.Clear();
            FInternalList = null;
          }
      }
    } /* TElUserManagerComponent._Set_Users */

    public static byte[] UserToChain(TElUniversalUser user)
    {
      // Goes through the singleton's virtual UserToChain, which calls the two-argument static
      // overload below.
      return UserToChain(TAuto.Instance, user);
    } /* TElUserManagerComponent.UserToChain */

    public string _Get_TempPath()
    {
      TElUserManagerComponent _this = this;
      string retval = FTempPath;
      return retval;
    } /* TElUserManagerComponent._Get_TempPath */

    public void _Set_TempPath(string Value)
    {
      FTempPath = Value;
    } /* TElUserManagerComponent._Set_TempPath */

    protected override string GetPropValue(string PropName)
    {
      string retval;

      TElUserManagerComponent _this = this;
      // TempPath is read through TAuto.FromPath, and the base class handles every other property
      // name.
      if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true))
        retval = TAuto.Instance.FromPath(_this.TempPath);
      else
        retval = base.GetPropValue(PropName);
      return retval;
    } /* TElUserManagerComponent.GetPropValue */

    protected override void SetPropValue(string PropName, string Value)
    {
      TElUserManagerComponent _this = this;
      // Incoming text is converted with TAuto.ToPath before it is stored; other names go to the
      // base class.
      if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true))
        _this.TempPath = TAuto.Instance.ToPath(Value);
      else
        base.SetPropValue(PropName, Value);
    } /* TElUserManagerComponent.SetPropValue */

    [IPPBField]
    protected string TempPath
    {
      get
      {
        TElUserManagerComponent _this = this;
        return _this._Get_TempPath();
      }

      set
      {
        TElUserManagerComponent _this = this;
        _this._Set_TempPath(value);
      }

    } /* TElUserManagerComponent.TempPath */

    public TElUserManagerComponent(object Owner, object Param) : base(Owner, Param)
    {
      // An owner of any other type leaves FIOComponent null.
      if (Owner is TElCustomUniversalUserListIO)
        FIOComponent = (TElCustomUniversalUserListIO)Owner;
      FUsers = new TElUniversalUserList();
      FInternalList = FUsers;
      FTempPath = "";
    } /* Constructor TElUserManagerComponent.Create */

    public override void BeforeDestruction()
    {
      // FUsers goes through _Free as an object reference, and whatever is written back is cast and
      // stored again.
      object Value = FUsers;
      TElClassUtils._Free(ref Value);
      FUsers = (TElUniversalUserList)Value;
      base.BeforeDestruction();
    } /* TElUserManagerComponent.BeforeDestruction */

    public static void Register()
    {
      RegisterComponent(TAuto.Instance);
    } /* TElUserManagerComponent.Register */

    public static void Unregister()
    {
      UnregisterComponent(TAuto.Instance);
    } /* TElUserManagerComponent.Unregister */

    [IPPBMethod("SaveUser")]
    public void SaveUser(int Index, string FileName)
    {
      // Index is not checked here; an out-of-range Index is left to the list indexer.
      if (FInternalList == null)
        TElClassUtils.Error(1048578, "The user list is empty");
      System.IO.Stream Output;
      byte[] Data = TAuto.Instance.UserToChain(FInternalList[Index].NativeUser);
      // The file is created before the try, so if creation fails nothing needs freeing; once it
      // exists, the finally frees the stream even when the write throws.
      Output = TElFileStream.CreateFile(FileName);
      try
      {
        SBStreams.__Global.StreamWrite(Output, Data);
      }
      finally
      {
        object OutputObject = Output;
        TElClassUtils._Free(ref OutputObject);
        Output = (System.IO.Stream)OutputObject;
      }
    } /* TElUserManagerComponent.SaveUser */

    [IPPBMethod("SaveUserToStream")]
    public void SaveUserToStream(int Index, System.IO.Stream Stream)
    {
      if (FInternalList == null)
        TElClassUtils.Error(1048578, "The user list is empty");
      // The caller's stream is written to but not freed, so the caller keeps ownership of it.
      byte[] Data = TAuto.Instance.UserToChain(FInternalList[Index].NativeUser);
      try
      {
        SBStreams.__Global.StreamWrite(Stream, Data);
      }
      finally
      {
      }
    } /* TElUserManagerComponent.SaveUserToStream */

    [IPPBMethod("LoadUser")]
    public void LoadUser(int Index, string FileName)
    {
      if (FInternalList == null)
        TElClassUtils.Error(1048578, "The user list is empty");
      System.IO.Stream Input = TElFileStream.OpenFile(FileName);
      try
      {
        // The whole file is read and replaces the data of the user already at Index; no entry is
        // added. A null result is passed with Size 0.
        byte[] Data = SBStreams.__Global.StreamReadAll(Input);
        TElUniversalUser NativeUser = FInternalList[Index].NativeUser;
        int Size;
        if (Data != null)
          Size = Data.Length;
        else
          Size = 0;
        NativeUser.SetData(Data, Size);
      }
      finally
      {
        object InputObject = Input;
        TElClassUtils._Free(ref InputObject);
        Input = (System.IO.Stream)InputObject;
      }
    } /* TElUserManagerComponent.LoadUser */

    [IPPBMethod("LoadUserFromStream")]
    public void LoadUserFromStream(int Index, System.IO.Stream Stream)
    {
      if (FInternalList == null)
        TElClassUtils.Error(1048578, "The user list is empty");
      try
      {
        // Reads from the stream's current position to its end, and the caller keeps ownership of
        // the stream.
        byte[] Data = SBStreams.__Global.StreamReadAll(Stream);
        TElUniversalUser NativeUser = FInternalList[Index].NativeUser;
        int Size;
        if (Data != null)
          Size = Data.Length;
        else
          Size = 0;
        NativeUser.SetData(Data, Size);
      }
      finally
      {
      }
    } /* TElUserManagerComponent.LoadUserFromStream */

    [IPPBMethod("Save")]
    public void Save(string FileName, string Password)
    {
      if (FInternalList == null)
        TElClassUtils.Error(1048578, "The user list is empty");
      int i;
      // The temporary container is created with a null owner and freed in the finally, whether or
      // not Save throws.
      TElUniversalUsers AUsers = new TElUniversalUsers(null);
      try
      {
        // Loop bounds: with Count 3, stop is 2 and then 3, so i takes 0, 1 and 2. With Count 0,
        // stop is -1 and the loop is skipped, so an empty container is saved.
        int stop = FUsers.Count - 1;
        i = 0;
        if (i <= stop)
        {
          stop++;
          do
          {
            // Each native user is cloned before it is added, so the container holds its own copies
            // and not the objects in FUsers.
            AUsers.AddUser(FUsers[i].NativeUser.Clone());
            i++;
          }
          while (!(i == stop));
        }
        // The name and password are set on the container before Save, which writes using them.
        AUsers.FileName = FileName;
        AUsers.FilePassword = Password;
        AUsers.Save();
      }
      finally
      {
        object __temp_object1 = AUsers;
        TElClassUtils._Free(ref __temp_object1);
        AUsers = (TElUniversalUsers)__temp_object1;
      }
    } /* TElUserManagerComponent.Save */

    [IPPBMethod("SaveToStream")]
    public void SaveToStream(System.IO.Stream Stream, string Password)
    {
      if (FInternalList == null)
        TElClassUtils.Error(1048578, "The user list is empty");
      int i;
      TElUniversalUsers AUsers = new TElUniversalUsers(null);
      try
      {
        int stop = FUsers.Count - 1;
        i = 0;
        if (i <= stop)
        {
          stop++;
          do
          {
            AUsers.AddUser(FUsers[i].NativeUser.Clone());
            i++;
          }
          while (!(i == stop));
        }
        // Same copy loop as Save, but the container writes to the caller's stream with the
        // password, and the stream is not freed.
        AUsers.SaveToStream(Stream, Password);
      }
      finally
      {
        object __temp_object1 = AUsers;
        TElClassUtils._Free(ref __temp_object1);
        AUsers = (TElUniversalUsers)__temp_object1;
      }
    } /* TElUserManagerComponent.SaveToStream */

    [IPPBMethod("Load")]
    public void Load(string FileName, string Password)
    {
      // Clearing comes first, so if the file fails to load the list is left empty. Pointing
      // FInternalList back at FUsers also ends the empty state left by setting Users to null.
      FUsers.Clear();
      if (FInternalList == null)
        FInternalList = FUsers;
      int i;
      TElWrappedUser wrappedUser;
      TElUniversalUser nativeUser;
      TElUniversalUsers AUsers = new TElUniversalUsers(null);
      try
      {
        AUsers.FileName = FileName;
        AUsers.FilePassword = Password;
        AUsers.Load();
        int stop = AUsers.Count - 1;
        i = 0;
        if (i <= stop)
        {
          stop++;
          do
          {
            // Each entry is fetched again by its name. Entries for which the lookup returns null
            // are skipped, so FUsers may end with fewer items than AUsers.
            nativeUser = AUsers.FindUniversalUser(AUsers[i].Name);
            if (nativeUser != null)
            {
              wrappedUser = new TElWrappedUser();
              // A clone is wrapped, so the new entry does not share its user with the container
              // freed below.
              wrappedUser.NativeUser = (TElUniversalUser)nativeUser.Clone();
              FUsers.Add(wrappedUser);
            }
            i++;
          }
          while (!(i == stop));
        }
      }
      finally
      {
        object __temp_object1 = AUsers;
        TElClassUtils._Free(ref __temp_object1);
        AUsers = (TElUniversalUsers)__temp_object1;
      }
    } /* TElUserManagerComponent.Load */

    [IPPBMethod("LoadFromStream")]
    public void LoadFromStream(System.IO.Stream Stream, string Password)
    {
      FUsers.Clear();
      if (FInternalList == null)
        FInternalList = FUsers;
      int i;
      TElWrappedUser wrappedUser;
      TElUniversalUser nativeUser;
      TElUniversalUsers AUsers = new TElUniversalUsers(null);
      try
      {
        // The stream and password go straight to the container; the copy loop that follows is the
        // same as in Load.
        AUsers.LoadFromStream(Stream, Password);
        int stop = AUsers.Count - 1;
        i = 0;
        if (i <= stop)
        {
          stop++;
          do
          {
            nativeUser = AUsers.FindUniversalUser(AUsers[i].Name);
            if (nativeUser != null)
            {
              wrappedUser = new TElWrappedUser();
              wrappedUser.NativeUser = (TElUniversalUser)nativeUser.Clone();
              FUsers.Add(wrappedUser);
            }
            i++;
          }
          while (!(i == stop));
        }
      }
      finally
      {
        object __temp_object2 = AUsers;
        TElClassUtils._Free(ref __temp_object2);
        AUsers = (TElUniversalUsers)__temp_object2;
      }
    } /* TElUserManagerComponent.LoadFromStream */

    public TElUniversalUserList Users
    {
      get
      {
        TElUserManagerComponent _this = this;
        return _this._Get_Users();
      }

      set
      {
        TElUserManagerComponent _this = this;
        _this._Set_Users(value);
      }

    }

    /// <summary>
    /// Every instance reports the single shared TAuto object.
    /// </summary>
    public override TElBaseComponent.TClassInfo GetClassInfo()
    {
      return TAuto.Instance;
    } /* TElUserManagerComponent.GetClassInfo */

    public static byte[] UserToChain(TAuto Auto, TElUniversalUser User)
    {
      int Size;
      byte[] Buffer = null;
      Size = 0;
      // The first GetData call gets an empty buffer and reports the size it needs in Size. The
      // buffer is then resized and filled by the second call, and trimmed to the final Size.
      SBUtils.__Global.SetLength(ref Buffer, Size);
      User.GetData(ref Buffer, ref Size);
      SBUtils.__Global.SetLength(ref Buffer, Size);
      User.GetData(ref Buffer, ref Size);
      SBUtils.__Global.SetLength(ref Buffer, Size);
      // The result is a separate copy of the trimmed buffer.
      byte[] retval = SBUtils.__Global.CloneArray(Buffer);
      return retval;
    } /* TElUserManagerComponent.UserToChain */

    public static void RegisterComponent(TElBaseComponent.TClassInfo Info)
    {
      TElBaseComponent.RegisterClass(Info);
    } /* TElUserManagerComponent.RegisterComponent */

    public static void UnregisterComponent(TElBaseComponent.TClassInfo Info)
    {
      TElBaseComponent.UnregisterClass(Info);
    } /* TElUserManagerComponent.UnregisterComponent */

    /// <summary>
    /// Class information for this component, exposed through a single static Instance. The
    /// protected constructor lets subclasses exist while only Instance is built here.
    /// </summary>
    public new class TAuto : TElBaseCMPComponent.TAuto
    {
      public static readonly TAuto Instance;
      protected TAuto() 
      {
      }
      static TAuto()
      {
        // Runs once, before any use of Instance, so Instance is set before any static UserToChain
        // or Register call reaches it.
        Instance = new TAuto();
      }
      public override System.Type GetThisType()
      {
        return typeof(TElUserManagerComponent);
      } /* TAuto.GetThisType */

      /// <summary>
      /// Virtual, so a subclass of TAuto can change how a user becomes bytes. The default passes
      /// itself to the static overload.
      /// </summary>
      public virtual byte[] UserToChain(TElUniversalUser user)
      {
        return TElUserManagerComponent.UserToChain(this, user);
      } /* TAuto.UserToChain */

      public override object CreateInstance(object Owner, object Param)
      {
        // Factory used by the registration machinery; it forwards Owner and Param unchanged to the
        // constructor.
        return new TElUserManagerComponent(Owner, Param);
      } /* TAuto.CreateInstance */

      public override void Register()
      {
        // Register and Unregister pass this object to the static helpers, which hand it to the
        // base-class registry.
        TElUserManagerComponent.RegisterComponent(this);
      } /* TAuto.Register */

      public override void Unregister()
      {
        TElUserManagerComponent.UnregisterComponent(this);
      } /* TAuto.Unregister */
    } /* TElUserManagerComponent.TAuto */
  }
}
