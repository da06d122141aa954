/*
 * Builds read-only name/value rows, each with an optional title and comment. The IWritable structs
 * return these rows from GetAttributeRows to describe themselves. Callers pass a RowType only so
 * that a null value can be given a default; the row itself does not keep the type.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator {
	public class AttributeRowFactory {
		public static IAttributeRow CreateAttributeRow(String Name, Object Value, RowType type) {
			// Rows built through this overload have a null title and a null comment.
			return CreateAttributeRow(Name, Value, type, null, null);
		}

		public static IAttributeRow CreateAttributeRow(String Name, Object Value, RowType type, String Title, String Comment) {
			// A null value is swapped for an empty default of its row type: an empty array, 0, an
			// empty string or an empty list.
			if(Value == null)
				switch(type) {
				case RowType.Array:
					Value = new Object[0];
					break;
				case RowType.Number:
					Value = 0;
					break;
				case RowType.String:
					Value = "";
					break;
				case RowType.Writable:
					Value = new List<IWritable>();
					break;
				}

			return new AttributeRowImpl(Name, Value, Title, Comment);
		}

		#region AttributeRowImpl
		/// <summary>
		/// Holds the four values exactly as they were passed in. There are no setters, so a row
		/// never changes after construction.
		/// </summary>
		private class AttributeRowImpl : IAttributeRow {
			private String m_Name;
			private Object m_Value;
			private String m_Title;
			private String m_Comment;

			public AttributeRowImpl(String Name, Object Value, String Title, String Comment) {
				m_Name = Name;
				m_Value = Value;
				m_Title = Title;
				m_Comment = Comment;
			}

            public String Name {
                get { return m_Name; }
			}

            public Object Value {
                get { return m_Value; }
            }

            public String Title {
                get { return m_Title; }
            }

            public String Comment {
                get { return m_Comment; }
            }
		}
		#endregion
	}
}
