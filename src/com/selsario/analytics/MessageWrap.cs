/*
 * Wraps an optional UserProfile and an optional UserAction as Thrift fields 1 and 2, each with a
 * presence flag raised by its setter. Read requires neither field, so an empty struct decodes to
 * an instance with both null and both flags false. Write and ToString include a field only when it
 * is both flagged and non-null.
 */
namespace com.selsario.analytics {
	[System.Serializable]
	public class MessageWrap : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
		/// <summary>
		/// Both flags start false and rise only through the setters, including when Read assigns a
		/// decoded value.
		/// </summary>
		[System.Serializable]
		public struct Isset {
			public bool profile;
			public bool action;
		}

		private UserProfile _profile;
		private UserAction _action;

		public UserProfile Profile {
			get {
				return this._profile;
			}
			set {
				this.__isset.profile = true;
				this._profile = value;
			}
		}

		public UserAction Action {
			get {
				return this._action;
			}
			set {
				this.__isset.action = true;
				this._action = value;
			}
		}

		public Isset __isset;

		public MessageWrap() {
		}

		public void Read(Thrift.Protocol.TProtocol iprot) {
			// No required-field checks follow this loop. Mistyped or unknown fields are skipped,
			// and the read still succeeds.
			iprot.ReadStructBegin();
			while (true) {
				Thrift.Protocol.TField field = iprot.ReadFieldBegin();
				if (field.Type == Thrift.Protocol.TType.Stop) {
					break;
				}
				switch (field.ID) {
					case 1:
						if (field.Type == Thrift.Protocol.TType.Struct) {
							// A repeated field 1 replaces the earlier profile with a freshly read
							// one.
							this.Profile = new UserProfile();
							this.Profile.Read(iprot);
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.Struct) {
							this.Action = new UserAction();
							this.Action.Read(iprot);
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
		}

		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MessageWrap");
			oprot.WriteStructBegin(struc);
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			// Setting Profile to null still raises its flag, but the null test keeps the field out
			// of the output.
			if (Profile != null && __isset.profile) {
				field.Name = "profile";
				field.Type = Thrift.Protocol.TType.Struct;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				this.Profile.Write(oprot);
				oprot.WriteFieldEnd();
			}
			if (Action != null && __isset.action) {
				field.Name = "action";
				field.Type = Thrift.Protocol.TType.Struct;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				this.Action.Write(oprot);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("MessageWrap(");
			// __first places ", " only between parts. With only Action set the text is
			// "MessageWrap(Action: ...)", and with both set it is "MessageWrap(Profile: ...,
			// Action: ...)".
			bool __first = true;
			if (Profile != null && __isset.profile) {
				if(!__first) { __sb.Append(", "); }
				__first = false;
				__sb.Append("Profile: ");
				__sb.Append(this.Profile== null ? "<null>" : Profile.ToString());
			}
			if (Action != null && __isset.action) {
				if(!__first) { __sb.Append(", "); }
				__first = false;
				__sb.Append("Action: ");
				__sb.Append(this.Action== null ? "<null>" : Action.ToString());
			}
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
