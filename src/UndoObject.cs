/*
 * Records one reversible edit to the channel tree under ApplicationModel.MainContainer.Root and
 * replays it in either direction. A caller builds an UndoObject with the affected model objects
 * and an Actions value, then calls Undo or Redo. Both dispatch on the stored action to a pair of
 * private methods that walk undoObjects in list order. Each element is matched by its exact
 * runtime type as a channel, group, device or tag, and is added to or removed from a parent that
 * is looked up again by the names the element carries. Only the cut-paste pair also reads
 * targetObjects, pairing it with undoObjects by position.
 */
using System;
using System.Collections.Generic;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Holds no tree state of its own. Every Undo or Redo reads and changes the shared root at the
    /// moment of the call. For the name lookups to reach the intended parents, the tree must still
    /// look as it did right after the edit (for Undo) or right after the undo (for Redo).
    /// </summary>
    public class UndoObject
    {
        /// <summary>
        /// Model objects acted on. The list is stored by reference, so later changes the caller
        /// makes to it change what Undo and Redo touch. For cut-paste, these are the originals at
        /// their source places. For the other actions, they are the objects that were added, pasted
        /// or deleted.
        /// </summary>
        private List<Object> undoObjects;
        /// <summary>
        /// Pasted counterparts for cut-paste, where element i pairs with undoObjects element i.
        /// This is null when the two-argument constructor is used, which works only for actions
        /// whose methods never read this list.
        /// </summary>
        private List<Object> targetObjects;
        /// <summary>
        /// Selects which Undo/Redo pair runs. A value that no switch case handles makes both Undo
        /// and Redo do nothing.
        /// </summary>
        private Actions action;

        /// <summary>
        /// Passes a null target list, for actions whose undo and redo need only one set of objects.
        /// </summary>
        public UndoObject(List<object> undoObjects, Actions a) : this(undoObjects, null, a) { }

        public UndoObject(List<object> undoObjects, List<object> targetObjects, Actions a)
        {
            this.undoObjects = undoObjects;
            this.targetObjects = targetObjects;
            this.action = a;
        }


        /// <summary>
        /// Performs an undo action
        /// </summary>
        public void Undo()
        {
            // Each case reverses its action. Delete re-adds the objects, Added and CopyPaste
            // remove them, and CutPaste takes the pasted objects out and puts the originals back.
            switch (action)
            {
                case Actions.Delete:
                    UndoDelete();
                    break;
                case Actions.CopyPaste:
                    UndoCopyPaste();
                    break;
                case Actions.CutPaste:
                    UndoCutPaste();
                    break;
                case Actions.Added:
                    UndoAdded();
                    break;
            }
        }

        /// <summary>
        /// Redoes the current undo action
        /// </summary>
        public void Redo()
        {
            // Each case reapplies its action, so Redo after Undo brings the tree back to its
            // post-edit shape. Delete removes again, Added and CopyPaste re-add, and CutPaste
            // moves from source to target again.
            switch (action)
            {
                case Actions.Delete:
                    RedoDelete();
                    break;
                case Actions.CopyPaste:
                    RedoCopyPaste();
                    break;
                case Actions.CutPaste:
                    RedoCutPaste();
                    break;
                case Actions.Added:
                    RedoAdded();
                    break;
            }
        }



        /// <summary>
        /// Redoes the last added object
        /// </summary>
        private void RedoAdded()
        {
            // Re-adds the same instances that undo took out, so any children they still hold come
            // back with them. Elements are handled in list order, so a child's parent lookup only
            // sees parents that were already present or were re-added earlier in this loop.
            foreach (Object o in this.undoObjects)
            {
                // This is an exact type comparison, not an 'is' test. In every method of this
                // class, an object whose type derives from one of the four models matches no
                // branch and is skipped.
                if (o.GetType() == typeof(ChannelModel))
                {
                    ChannelModel temp = (ChannelModel)o;
                    ApplicationModel.MainContainer.Root.Channels.Add(temp);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    GroupModel temp = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).Groups.Add(temp);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel temp = (DeviceModel)o;

                    // A non-empty GroupName always takes the group path, which relies on the
                    // channel holding a group of that name. Only an empty GroupName reaches
                    // ContainsGroup. When that returns false, the device goes straight into the
                    // channel's own Devices. Example: GroupName "G1" adds to
                    // GetGroup("G1").Devices.
                    if (temp.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).ContainsGroup(temp.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).GetGroup(temp.GroupName).Devices.Add(temp);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).Devices.Add(temp);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel temp = (TagModel)o;

                    // Same placement rule as for devices, one level deeper. The tag's device is
                    // found by DeviceName inside the chosen group, or directly under the channel,
                    // and the tag joins that device's Tags.
                    if (temp.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).ContainsGroup(temp.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).GetGroup(temp.GroupName).GetDevice(temp.DeviceName).Tags.Add(temp);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).GetDevice(temp.DeviceName).Tags.Add(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the last added object
        /// </summary>
        private void UndoAdded()
        {
            // Mirror of RedoAdded. Removals pass only the stored names to the parent's Remove
            // methods, so the name, not this instance, decides what is taken out.
            foreach (Object o in this.undoObjects)
            {
                if (o.GetType() == typeof(ChannelModel))
                {
                    ChannelModel temp = (ChannelModel)o;
                    ApplicationModel.MainContainer.Root.RemoveChannel(temp.ChannelName);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    GroupModel temp = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).RemoveGroup(temp.GroupName);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel temp = (DeviceModel)o;

                    // Placement is worked out from the object's own ChannelName and GroupName.
                    // These must still match where the device sits in the tree, or the removal is
                    // sent to a different parent.
                    if (temp.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).ContainsGroup(temp.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).GetGroup(temp.GroupName).RemoveDevice(temp.DeviceName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).RemoveDevice(temp.DeviceName);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel temp = (TagModel)o;

                    if (temp.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).ContainsGroup(temp.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).GetGroup(temp.GroupName).GetDevice(temp.DeviceName).RemoveTag(temp.TagName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(temp.ChannelName).GetDevice(temp.DeviceName).RemoveTag(temp.TagName);
                    }
                }
            }
        }

        /// <summary>
        /// Redoes the last paste after a cut
        /// </summary>
        private void RedoCutPaste()
        {
            // Index into targetObjects, kept in step with the foreach over undoObjects.
            int count = 0;
            foreach (Object o in this.undoObjects)
            {
                if (o.GetType() == typeof(ChannelModel))
                {
                    // The pasted channel is added first, then the source channel is removed by its
                    // name. Both steps act on the same Channels collection.
                    ChannelModel t = (ChannelModel)this.targetObjects[count];
                    ApplicationModel.MainContainer.Root.Channels.Add(t);

                    //Removing
                    ChannelModel u = (ChannelModel)o;
                    // Removal goes by u's name only. If the source and the pasted channel carry
                    // the same name, RemoveChannel decides which one is taken out.
                    ApplicationModel.MainContainer.Root.RemoveChannel(u.ChannelName);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    GroupModel t = (GroupModel)this.targetObjects[count];
                    ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).Groups.Add(t);

                    //Removing
                    GroupModel u = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).RemoveGroup(u.GroupName);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel u = (DeviceModel)o;
                    // targetObjects[count] must have the same model type as o. Otherwise this cast
                    // throws InvalidCastException, and objects earlier in the list have already
                    // been moved.
                    DeviceModel t = (DeviceModel)this.targetObjects[count];
                    // The target is placed by t's own names, and the source is removed by u's
                    // names. So a device cut from a group and pasted directly under a channel, or
                    // the reverse, moves between the two kinds of parent. Example: u in channel A,
                    // group G and t in channel B with an empty group name means it is added to
                    // B.Devices and removed from A's group G.
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).Devices.Add(t);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).Devices.Add(t);
                    }

                    if (u.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).ContainsGroup(u.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetGroup(u.GroupName).RemoveDevice(u.DeviceName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).RemoveDevice(u.DeviceName);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel u = (TagModel)o;
                    TagModel t = (TagModel)this.targetObjects[count];
                    // Same two-step move as for devices: first the tag is added under t's device,
                    // then it is removed by name from u's device.
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).GetDevice(t.DeviceName).Tags.Add(t);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetDevice(t.DeviceName).Tags.Add(t);
                    }

                    if (u.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).ContainsGroup(u.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetGroup(u.GroupName).GetDevice(u.DeviceName).RemoveTag(u.TagName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetDevice(u.DeviceName).RemoveTag(u.TagName);
                    }
                }

                // Increments for every element, including ones that match no branch, so the pairs
                // stay aligned by position. targetObjects must reach at least as far as the last
                // matched element, otherwise indexing throws ArgumentOutOfRangeException. If it is
                // null, the first matched element throws NullReferenceException.
                count++;
            }
        }

        /// <summary>
        /// Undos the last cut paste.
        /// </summary>
        private void UndoCutPaste()
        {
            // Inverse of RedoCutPaste in both its steps and their order. The pasted target is
            // removed first, then the original is added back at its source place.
            int count = 0;
            foreach (Object o in this.undoObjects)
            {
                if (o.GetType() == typeof(ChannelModel))
                {
                    ChannelModel t = (ChannelModel)this.targetObjects[count];
                    // Removed by name, so the target must still carry the name it was pasted
                    // under.
                    ApplicationModel.MainContainer.Root.RemoveChannel(t.ChannelName);

                    //Restoring
                    ChannelModel u = (ChannelModel)o;
                    // The original instance itself goes back with Add. No earlier index is
                    // recorded, so its former position within Channels is not restored by this
                    // code.
                    ApplicationModel.MainContainer.Root.Channels.Add(u);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    GroupModel t = (GroupModel)this.targetObjects[count];
                    ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).RemoveGroup(t.GroupName);

                    //Restoring
                    GroupModel u = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).Groups.Add(u);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel u = (DeviceModel)o;
                    DeviceModel t = (DeviceModel)this.targetObjects[count];
                    // The target device is removed using t's placement, then the original is
                    // re-added using u's placement. Each side is judged on its own, so the two can
                    // sit under different kinds of parent.
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).RemoveDevice(t.DeviceName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).RemoveDevice(t.DeviceName);
                    }

                    // The group check runs after the target removal. When both live in the same
                    // channel, it sees the tree with the target already gone.
                    if (u.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).ContainsGroup(u.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetGroup(u.GroupName).Devices.Add(u);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).Devices.Add(u);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel u = (TagModel)o;
                    TagModel t = (TagModel)this.targetObjects[count];
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).GetDevice(t.DeviceName).RemoveTag(t.TagName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetDevice(t.DeviceName).RemoveTag(t.TagName);
                    }

                    if (u.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).ContainsGroup(u.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetGroup(u.GroupName).GetDevice(u.DeviceName).Tags.Add(u);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetDevice(u.DeviceName).Tags.Add(u);
                    }
                }

                // Advances in step with the foreach, like in RedoCutPaste, so element i of each
                // list is always handled together.
                count++;
            }
        }

        /// <summary>
        /// Undo the last copypaste action
        /// </summary>
        private void UndoCopyPaste()
        {
            // Removes only the pasted copies, by name. The objects they were copied from are not
            // touched, so nothing is restored elsewhere, and targetObjects is not read.
            foreach (Object o in this.undoObjects)
            {
                if (o.GetType() == typeof(ChannelModel))
                {
                    //Removing
                    ChannelModel u = (ChannelModel)o;
                    // If the copy kept the name of its source channel, which entry RemoveChannel
                    // takes out depends on RemoveChannel alone.
                    ApplicationModel.MainContainer.Root.RemoveChannel(u.ChannelName);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    //Removing
                    GroupModel u = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).RemoveGroup(u.GroupName);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel u = (DeviceModel)o;
                    if (u.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).ContainsGroup(u.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetGroup(u.GroupName).RemoveDevice(u.DeviceName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).RemoveDevice(u.DeviceName);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel u = (TagModel)o;
                    if (u.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).ContainsGroup(u.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetGroup(u.GroupName).GetDevice(u.DeviceName).RemoveTag(u.TagName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(u.ChannelName).GetDevice(u.DeviceName).RemoveTag(u.TagName);
                    }
                }
            }
        }

        /// <summary>
        /// Redoes the previous paste
        /// </summary>
        private void RedoCopyPaste()
        {
            // Adds the same pasted instances back, using the placement rule from RedoAdded. As in
            // UndoCopyPaste, the copy sources play no part.
            foreach (Object o in this.undoObjects)
            {
                if (o.GetType() == typeof(ChannelModel))
                {
                    ChannelModel t = (ChannelModel)o;
                    // The instance itself is re-added, not a fresh copy, so the object undo took
                    // out is the one that returns.
                    ApplicationModel.MainContainer.Root.Channels.Add(t);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    GroupModel t = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).Groups.Add(t);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel t = (DeviceModel)o;
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).Devices.Add(t);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).Devices.Add(t);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel t = (TagModel)o;
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).GetDevice(t.DeviceName).Tags.Add(t);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetDevice(t.DeviceName).Tags.Add(t);
                    }
                }
            }
        }

        /// <summary>
        /// Redo the previous deletion
        /// </summary>
        private void RedoDelete()
        {
            // Deletes again by name, in list order, with the same parent lookups as UndoAdded. Any
            // children the removed objects hold leave the tree with them.
            foreach (Object o in this.undoObjects)
            {
                if (o.GetType() == typeof(ChannelModel))
                {
                    ChannelModel t = (ChannelModel)o;
                    ApplicationModel.MainContainer.Root.RemoveChannel(t.ChannelName);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    GroupModel t = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).RemoveGroup(t.GroupName);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel t = (DeviceModel)o;
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).RemoveDevice(t.DeviceName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).RemoveDevice(t.DeviceName);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel t = (TagModel)o;
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).GetDevice(t.DeviceName).RemoveTag(t.TagName);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetDevice(t.DeviceName).RemoveTag(t.TagName);
                    }
                }
            }
        }

        /// <summary>
        /// Undo the previous deletion
        /// </summary>
        private void UndoDelete()
        {
            // Re-inserts the deleted instances in list order. When a deleted channel and its
            // devices are both in the list, the order decides whether each device's channel is
            // back in the tree before the device is looked up under it.
            foreach (Object o in this.undoObjects)
            {
                if (o.GetType() == typeof(ChannelModel))
                {
                    ChannelModel t = (ChannelModel)o;
                    // Add is used, not an insert at a saved index, so the channel's place among
                    // its siblings is not kept by this step.
                    ApplicationModel.MainContainer.Root.Channels.Add(t);
                }
                else if (o.GetType() == typeof(GroupModel))
                {
                    GroupModel t = (GroupModel)o;
                    ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).Groups.Add(t);
                }
                else if (o.GetType() == typeof(DeviceModel))
                {
                    DeviceModel t = (DeviceModel)o;
                    // Devices and tags go back under the parent named by their own ChannelName and
                    // GroupName. Those fields must still be set as they were at deletion time.
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).Devices.Add(t);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).Devices.Add(t);
                    }
                }
                else if (o.GetType() == typeof(TagModel))
                {
                    TagModel t = (TagModel)o;
                    // The tag's device must already be in the tree, either still present or
                    // re-added earlier in this loop, for GetDevice to find it.
                    if (t.GroupName != "" || ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).ContainsGroup(t.GroupName))
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetGroup(t.GroupName).GetDevice(t.DeviceName).Tags.Add(t);
                    }
                    else
                    {
                        ApplicationModel.MainContainer.Root.GetChannel(t.ChannelName).GetDevice(t.DeviceName).Tags.Add(t);
                    }
                }
            }
        }
    }
}
