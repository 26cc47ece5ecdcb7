/*
 * Describes a list as a non-generic IList plus its element Type, so editors can handle members
 * without a compile-time type.
 */
using System;
using System.Collections;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.CollectionInfo {
  public interface ICollectionInfo {
    IList CollectionObject { get; }
    Type CollectionMemberType { get; }
  }
}
