/*
 * Streams a single PGP entity, chosen by packet type, by letting the entity itself pull input and
 * push output. Initialize wires the entity's read, write and finish events to this stream in async
 * mode and starts Load, and later DataAvailable calls drive it further. Input goes through
 * ReadFromInput, with a running byte count kept in FProcessedLength. Output goes straight to
 * WriteToOutput, so ProcessBlock and NFinalize have nothing to do.
 */
using System;

namespace SBPGPStreams
{
    using SBTypes;
    using SBPGPTypes;
    using SBPGPErrors;
    using SBPGPExceptions;
    using SBPGPEntities;
    using SBUtils;

    public class TElPGPEntityStream : TElPGPStream
	{
		private SBPGPEntities.TElPGPEntity FEntity;
		private void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			TElPGPEntityStream __self = this;
			Written = __self.ReadFromInput(ref Buffer, MaxSize, ref Last);
			// Counts every byte handed to the entity; each Initialize resets it to 0.
			FProcessedLength += Written;
		}

		private void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			TElPGPEntityStream __self = this;
			__self.WriteToOutput(Buffer, Index, Size);
		}

		private void OnEntityFinish(object Sender)
		{
			NFinalize();
			if (FOnFinish != null)
			{
				((SBTypes.TNotifyEvent)(FOnFinish))(this);
			}
		}

		protected internal override void Initialize()
		{
			FProcessedLength = 0;
			if (FEntity != null)
			{
				FEntity.FOnRead = new SBPGPEntities.TSBPGPReadEvent(OnEntityRead);
				FEntity.FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(OnEntityWrite);
				FEntity.FOnFinish = new SBTypes.TNotifyEvent(OnEntityFinish);
				FEntity.AsyncMode = true;
				// Empties the inherited buffer before loading starts.
				SBUtils.__Global.SetLength(ref FBuffer, 0);
				FEntity.Load(null, null);
			}
			else
			{
				// With no entity, as after the parameterless constructor, the stream finishes at
				// once and raises OnFinish without reading any input.
				NFinalize();
				if (FOnFinish != null)
				{
					((SBTypes.TNotifyEvent)(FOnFinish))(this);
				}
			}
		}

		protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
		}

		protected internal override void NFinalize()
		{
		}

		public TElPGPEntityStream()
		{
		}

		public TElPGPEntityStream(byte PktType)
		{
			// The entity kind comes from the packet type through CreateEntity.
			FEntity = SBPGPEntities.__Global.CreateEntity(PktType);
		}

		public override void Destroy()
		{
			{
				object temp = FEntity;
				SBUtils.__Global.FreeAndNil(ref temp);
				FEntity = ((SBPGPEntities.TElPGPEntity)(temp));
			}
			base.Destroy();
		}

		public override void DataAvailable()
		{
			FEntity.DataAvailable();
		}

		public SBPGPEntities.TElPGPEntity Entity
		{
			get
			{
				return FEntity;
			}
		}

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPEntityStream.MetaClass.Instance;
		}

		public new class MetaClass : TElPGPStream.MetaClass
		{
			public static readonly TElPGPEntityStream.MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElPGPEntityStream);
			}

			public object @new()
			{
				return new TElPGPEntityStream();
			}

			public object @new(byte PktType)
			{
				return new TElPGPEntityStream(PktType);
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}
		}
	}

}
