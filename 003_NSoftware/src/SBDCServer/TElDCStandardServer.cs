/*
 * Processes remote-signing requests on the server side: BeginProcess parses an input stream into a
 * request, and EndProcess runs each async state of that request through InternalProcessState and
 * writes the replies. Process runs both steps and frees the request afterwards.
 * InternalProcessState sends each operation request to the first registered handler that supports
 * it and copies data-type messages through unchanged. Messages of other kinds either produce an
 * error reply or are dropped. Handlers live in lists that the server owns, and their order of
 * registration sets the priority of dispatch.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBDCEnc;
using SBDC;
using SBStrUtils;
using SBLists;
using SBUtils;
using SBDumper;

namespace SBDCServer
{
	public class TElDCStandardServer :  TSBDisposableBase
	{
		/// <summary>
		/// This list is searched in index order, so the handler added first wins when two handlers
		/// support the same operation.
		/// </summary>
		protected internal ArrayList FOperationHandlers;

		protected internal ArrayList FRequestSignatureHandlers;

		protected internal TElDCAsyncState FState;

		protected internal TElDCServerSecurityParameters FSecurityParameters;

		protected internal TSBDCServerSignatureFoundEvent FOnSignatureFound;

		protected internal TSBDCServerSignatureHandlerNeededEvent FOnSignatureHandlerNeeded;

		protected internal TSBDCServerParametersReceivedEvent FOnParametersReceived;

		/// <summary>
		/// Fills StateOut from StateIn: user data and subtypes are copied, and each input message
		/// yields at most one output message. For example, an input of [a handled request, a
		/// parameters message, an unknown message subclass] gives two outputs, [the handler's
		/// reply, an "Unexpected message" error].
		/// </summary>
		protected internal void InternalProcessState(TElDCAsyncState StateIn, TElDCAsyncState StateOut)
		{
			// The dump happens only when a dumper exists and its level is not ddlNoDump. It
			// records the type, user data, generator and message count.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump && StateIn != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn StateType: " + StateIn.StateType);

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn UserData:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", StateIn.UserData, 0, SBUtils.__Global.Length(StateIn.UserData));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn Generator: " + StateIn.Generator);

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn Messages Count: " + SBStrUtils.__Global.IntToStr(StateIn.Messages.Count));
			}

			int i, j = 0;

			TElDCBaseMessage msg;
			TElDCBaseMessage out_msg;

			bool msg_processed = false;
			// User data is copied into the reply so that the client gets back the same bytes it
			// sent.
			StateOut.UserData = SBUtils.__Global.CloneArray(StateIn.UserData);

			for (
			i = 0;
			i <= StateIn.Messages.Count - 1;
			i++)
			{
				if (StateIn.Messages[i] is TElDCOperationRequestMessage)
				{
					// The flag is reset for each request, so a match on one message cannot hide a
					// miss on the next.
					msg_processed = false;
					for (
					j = 0;
					j <= OperationHandlerCount - 1;
					j++)
					{
						// A handler is chosen by both Operation and OperationID; the loop stops at
						// the first match.
						if (this[j].IsOperationSupported(((TElDCOperationRequestMessage)(StateIn.Messages[i])).Operation, ((TElDCOperationRequestMessage)(StateIn.Messages[i])).OperationID))
						{
							msg = this[j].Process(((TElDCOperationRequestMessage)(StateIn.Messages[i])));

							// A handler that returns null still yields a plain base message built
							// from the request, so every handled request has a reply.
							if (msg == null)
							{
								msg = new TElDCBaseMessage(StateIn.Messages[i]);
							}
							StateOut.Messages.Add(msg, false);
							msg_processed = true;
							break;
						}
					}

					// No handler matched, so an error with code 0 is added in place of a result.
					if (!msg_processed)
					{
						out_msg = new TElDCErrorMessage(StateIn.Messages[i]);
						((TElDCErrorMessage)(out_msg)).Code = 0;
						((TElDCErrorMessage)(out_msg)).ErrorMessage = "Unsupported request type";
						StateOut.Messages.Add(out_msg, false);
					}
				}
				else if (StateIn.Messages[i] is TElDCMessageMDCMessage)
				{
					out_msg = new TElDCMessageMDCMessage();
					((TElDCMessageMDCMessage)(out_msg)).Assign(StateIn.Messages[i]);
					StateOut.Messages.Add(out_msg, false);
				}
				else if (StateIn.Messages[i] is TElDCDataMessage)
				{
					out_msg = new TElDCDataMessage();
					((TElDCDataMessage)(out_msg)).Assign(StateIn.Messages[i]);
					StateOut.Messages.Add(out_msg, false);
				}
				else if (!(StateIn.Messages[i] is TElDCParametersMessage))
				{
					// The exact type is checked here, so only a plain TElDCBaseMessage is copied
					// and any subclass not matched above gets an error.
					if (StateIn.Messages[i].GetType() == typeof(TElDCBaseMessage))
					{
						out_msg = new TElDCBaseMessage();
						((TElDCBaseMessage)(out_msg)).Assign(StateIn.Messages[i]);
						StateOut.Messages.Add(out_msg, false);
					}
					else
					{
						out_msg = new TElDCErrorMessage(StateIn.Messages[i]);
						((TElDCErrorMessage)(out_msg)).Code = 0;
						((TElDCErrorMessage)(out_msg)).ErrorMessage = "Unexpected message";
						StateOut.Messages.Add(out_msg, false);
					}
				}
			}
			// Every reply state is marked "standard", whatever the input type was.
			StateOut.StateType = "standard";

			StateOut.StateSubtypes.Assign(StateIn.StateSubtypes);

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump && StateOut != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut StateType: " + StateOut.StateType);

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut UserData:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", StateOut.UserData, 0, SBUtils.__Global.Length(StateOut.UserData));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut Generator: " + StateOut.Generator);

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut Messages Count: " + SBStrUtils.__Global.IntToStr(StateOut.Messages.Count));
			}
		}

		protected internal TElDCOperationHandler GetOperationHandler(int Index)
		{
			// The `as` cast yields null when the entry is not an operation handler.
			return FOperationHandlers[Index] as TElDCOperationHandler;
		}

		protected internal int GetOperationHandlerCount()
		{
			return FOperationHandlers.Count;
		}

		protected internal TElDCServerRequestSignatureHandler GetRequestSignatureHandler(int Index)
		{
			return FRequestSignatureHandlers[Index] as TElDCServerRequestSignatureHandler;
		}

		protected internal int GetRequestSignatureHandlerCount()
		{
			return FRequestSignatureHandlers.Count;
		}

		public TElDCStandardServer() : base()
		{
			FOperationHandlers = new ArrayList();
			FState = new TElDCAsyncState();
			FSecurityParameters = new TElDCServerSecurityParameters();
			FRequestSignatureHandlers = new ArrayList();
		}

		/// <summary>
		/// Each owned object is freed through FreeAndNil, and the nulled reference is written back
		/// to its field.
		/// </summary>
		public override void Destroy()
		{
			object obj = FOperationHandlers;
			SBUtils.__Global.FreeAndNil(ref obj);
			FOperationHandlers = (ArrayList)obj;
			obj = FState;
			SBUtils.__Global.FreeAndNil(ref obj);
			FState = (TElDCAsyncState)obj;
			obj = FSecurityParameters;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSecurityParameters = (TElDCServerSecurityParameters)obj;
			obj = FRequestSignatureHandlers;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRequestSignatureHandlers = (ArrayList)obj;
			base.Destroy();
		}

		public void Process(Stream InStream, Stream OutStream, TElDCEncoding InEncoding, TElDCEncoding OutEncoding)
		{
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(0x1A)))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			TElDCServerRequest Request;
			Request = BeginProcess(InStream, InEncoding);
			// The finally block frees the request even when EndProcess throws.
			try
			{
				// BeginProcess has already raised OnParametersReceived when parameters were present.
				EndProcess(Request, OutStream, OutEncoding);
			}
			finally
			{
				object obj = Request;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		public void Process(Stream InStream, Stream OutStream)
		{
			Process(InStream, OutStream, null, null);
		}

		public TElDCServerRequest BeginProcess(Stream InStream, TElDCEncoding InEncoding)
		{
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(0x1A)))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			object obj;
			TElDCNode Node = new TElDCNode();
			try
			{
				// If parsing fails, the node is freed here before the exception is passed on.
				Node.LoadFromStream(InStream, 0, InEncoding);
			}
			catch (Exception)
			{
				obj = Node;
				SBUtils.__Global.FreeAndNil(ref obj);
				throw;
			}

			TElDCServerRequest Result;
			// Both names are compared in lower case, so the root name is matched without regard to
			// case. The two names select a single state or a collection of states.
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstatecollection") == 0 || SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstate") == 0)
			{
				// After this point the method no longer frees Node; only Result is freed, and only
				// if its BeginProcess fails.
				Result = new TElDCServerRequest(this, Node);
				try
				{
					Result.BeginProcess();
				}
				catch (Exception)
				{
					obj = Result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}
			}
			else
			{
				obj = Node;
				SBUtils.__Global.FreeAndNil(ref obj);
				throw new EElDCServerError("Unsupported state type");
			}
			// The event fires only when a handler is attached and at least one parameter was
			// received. The caller must later pass Result to EndProcess and free it.
			if ((Result != null) && (FOnParametersReceived != null) && Result.Parameters.Count > 0)
			{
				FOnParametersReceived(this, Result.Parameters);
			}
			return Result;
		}

		public TElDCServerRequest BeginProcess(Stream InStream)
		{
			TElDCServerRequest Result;
			Result = BeginProcess(InStream, null);
			return Result;
		}

		public void EndProcess(TElDCServerRequest Request, Stream OutStream, TElDCEncoding OutEncoding)
		{
			TElDCAsyncState StateIn;
			TElDCAsyncState StateOut;
			TElDCAsyncStateCollection StateCollectionOut;
			object obj;

			TElDCNode Node = new TElDCNode();
			try
			{
				// Exactly one state is written as a single state node. Any other count, including
				// 0, goes to the collection branch, so 0 requests give an empty collection and 3
				// give a collection of 3.
				if (Request.RequestCount == 1)
				{
					// The reply is built from each request's FInStateTrusted state.
					StateIn = Request[0].FInStateTrusted;
					StateOut = new TElDCAsyncState();
					try
					{
						InternalProcessState(StateIn, StateOut);
						StateOut.SaveToNode(Node);
						Node.Name = "SecureBlackboxAsyncState";
						Node.SaveToStream(OutStream, OutEncoding);
					}
					finally
					{
						obj = StateOut;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
				else
				{
					// Every processed state is added to this collection and written out through
					// it.
					StateCollectionOut = new TElDCAsyncStateCollection(true);
					try
					{
						for (int i = 0; i <= Request.RequestCount - 1; i++)
						{
							StateIn = Request[i].FInStateTrusted;
							StateOut = new TElDCAsyncState();
							try
							{
								InternalProcessState(StateIn, StateOut);
							}
							catch (Exception)
							{
								// A state is freed here only when processing fails before it is
								// added; once added, it is not freed individually in this method.
								obj = StateOut;
								SBUtils.__Global.FreeAndNil(ref obj);
								throw;
							}
							StateCollectionOut.Add(StateOut, false);
						}
						StateCollectionOut.SaveToNode(Node);
					}
					finally
					{
						obj = StateCollectionOut;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
					// The node is written after the collection is freed, because SaveToNode has
					// already copied the states into the node.
					Node.SaveToStream(OutStream, OutEncoding);
				}
			}
			finally
			{
				obj = Node;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		public void EndProcess(TElDCServerRequest Request, Stream OutStream)
		{
			EndProcess(Request, OutStream, null);
		}

		/// <summary>
		/// Returns the index of the new handler, and adding it at the end gives it the lowest
		/// priority in dispatch.
		/// </summary>
		public int AddOperationHandler(TElDCOperationHandler Handler)
		{
			int Result;
			Result = FOperationHandlers.Add(Handler);
			return Result;
		}

		public void RemoveOperationHandler(int Index)
		{
			FOperationHandlers.RemoveAt(Index);
		}

		public void ClearOperationHandlers()
		{
			FOperationHandlers.Clear();
		}

		/// <summary>
		/// The IndexerName attribute exposes this indexer as OperationHandlers to other .NET
		/// languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OperationHandlers")]
		public TElDCOperationHandler this[int Index]
		{
			get
			{
				TElDCOperationHandler Result;
				Result = GetOperationHandler(Index);
				return Result;
			}
		}

		public int OperationHandlerCount
		{
			get
			{
				int Result;
				Result = GetOperationHandlerCount();
				return Result;
			}
		}

		public int AddRequestSignatureHandler(TElDCServerRequestSignatureHandler Handler)
		{
			int Result;
			Result = FRequestSignatureHandlers.Add(Handler);
			return Result;
		}

		public void RemoveRequestSignatureHandler(int Index)
		{
			FRequestSignatureHandlers.RemoveAt(Index);
		}

		public void ClearRequestSignatureHandlers()
		{
			FRequestSignatureHandlers.Clear();
		}

		public TElDCServerRequestSignatureHandler get_RequestSignatureHandlers(int Index)
		{
			TElDCServerRequestSignatureHandler Result;
			Result = GetRequestSignatureHandler(Index);
			return Result;
		}

		public int RequestSignatureHandlerCount
		{
			get
			{
				int Result;
				Result = GetRequestSignatureHandlerCount();
				return Result;
			}
		}

		public TElDCServerSecurityParameters SecurityParameters
		{
			get
			{
				return FSecurityParameters;
			}
		}

		/// <summary>
		/// Each event's add and remove combine or remove delegates on its backing field directly;
		/// OnParametersReceived is raised from BeginProcess.
		/// </summary>
		public event TSBDCServerSignatureFoundEvent OnSignatureFound
		{
			add { FOnSignatureFound = (TSBDCServerSignatureFoundEvent)Delegate.Combine(FOnSignatureFound, value); }
			remove { FOnSignatureFound = (TSBDCServerSignatureFoundEvent)Delegate.Remove(FOnSignatureFound, value); }
		}

		public event TSBDCServerSignatureHandlerNeededEvent OnSignatureHandlerNeeded
		{
			add { FOnSignatureHandlerNeeded = (TSBDCServerSignatureHandlerNeededEvent)Delegate.Combine(FOnSignatureHandlerNeeded, value); }
			remove { FOnSignatureHandlerNeeded = (TSBDCServerSignatureHandlerNeededEvent)Delegate.Remove(FOnSignatureHandlerNeeded, value); }
		}

		public event TSBDCServerParametersReceivedEvent OnParametersReceived
		{
			add { FOnParametersReceived = (TSBDCServerParametersReceivedEvent)Delegate.Combine(FOnParametersReceived, value); }
			remove { FOnParametersReceived = (TSBDCServerParametersReceivedEvent)Delegate.Remove(FOnParametersReceived, value); }
		}
	} // class TElDCStandardServer
} // namespace SBDCServer
