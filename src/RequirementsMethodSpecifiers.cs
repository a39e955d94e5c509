/*
 * Performs, and reverses for undo, insertion and removal of strings in each step's Requirements
 * "Links" array. The insert specifier takes a row list and a parallel string list and places each
 * string at its paired row. Its undo state is just the row list, which undo deletes again. The
 * remove specifier deletes the listed rows and saves their strings beforehand so undo can put them
 * back. Both assume the row list is in ascending order, which callers produce with
 * CreateOrderedIndexList.
 */
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    public class RequirementsInsertMethodSpecifier : StepMethodSpecifierBase, IModifyingMethodSpecifier<PropertyObject>
    {
        public RequirementsInsertMethodSpecifier(){}

        #region IModifyingMethodSpecifier<PropertyObject> Members

        /// <summary>
        /// arguments[0] holds target rows and arguments[1] holds strings paired with them by
        /// position. Rows are processed in ascending order, so each string lands at its listed
        /// index. It returns false, having changed nothing, when the step has no Links object.
        /// </summary>
        public bool Invoke(int index, PropertyObject stepObject, ref object invokeData, params object[] arguments)
        {
            IList<int> rows = (IList<int>)arguments[0];
            List<string> requirements = (List<string>)arguments[1];

            PropertyObject requirementsObject = ((Step)stepObject).Requirements.GetPropertyObject("Links",0);
            if(requirementsObject != null)
            {
                int rowCount = rows.Count;
                for (int i = 0; i < rowCount; ++i)
                {
                    requirementsObject.SetValStringByOffset(rows[i], 1, requirements[i]);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public override object GetStateForUndo(PropertyObject stepObject, object[] arguments)
        {
            return arguments[0];
        }

        /// <summary>
        /// Deletes the inserted rows from highest to lowest, so removing a later index never shifts
        /// an earlier one still to be deleted. For example, rows [2,3] delete 3 first, then 2.
        /// </summary>
        public override void RestoreStateForUndo(PropertyObject stepObject, object stateObject)
        {
            IList<int> rows = (IList<int>)stateObject;
            PropertyObject requirementsObject = ((Step)stepObject).Requirements.GetPropertyObject("Links",0);
            if(requirementsObject != null)
            {
                for (int i = rows.Count - 1; i >= 0; --i)
                {
                    requirementsObject.DeleteElements(rows[i], 1, 2);
                }
            }
        }

        #endregion
    }

    public class RequirementsRemoveMethodSpecifier : StepMethodSpecifierBase, IModifyingMethodSpecifier<PropertyObject>
    {
        public RequirementsRemoveMethodSpecifier(){}

        #region IModifyingMethodSpecifier<PropertyObject> Members

        /// <summary>
        /// Deletes from the last listed row backwards so the remaining indices stay valid. It
        /// returns true even when Links is missing.
        /// </summary>
        public bool Invoke(int index, PropertyObject stepObject, ref object invokeData, params object[] arguments)
        {
            IList<int> rows = (IList<int>)arguments[0];

            PropertyObject requirementsObject = ((Step)stepObject).Requirements.GetPropertyObject("Links",0);
            if(requirementsObject != null)
            {
                for (int i = rows.Count-1; i >= 0; --i)
                {
                    requirementsObject.DeleteElements(rows[i], 1, 2);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads each row's string before deletion and returns it paired with the row list, because
        /// Invoke leaves no other record of the removed values.
        /// </summary>
        public override object GetStateForUndo(PropertyObject stepObject, object[] arguments)
        {
            IList<int> rows = (IList<int>)arguments[0];
            List<string> requirements = new List<string>();
            PropertyObject requirementsObject = ((Step)stepObject).Requirements.GetPropertyObject("Links",0);

            if(requirementsObject != null)
            {
                foreach (int row in rows)
                {
                    requirements.Add(requirementsObject.GetValStringByOffset(row,0));
                }
            }
            return new KeyValuePair<IList<int>, List<string>>(rows, requirements);
        }

        /// <summary>
        /// Reinserts in ascending order so each string returns to its original index. For example,
        /// removing rows 1 and 3 from [a,b,c,d] leaves [a,c]; inserting b at 1 gives [a,b,c], and d
        /// at 3 restores [a,b,c,d].
        /// </summary>
        public override void RestoreStateForUndo(PropertyObject stepObject, object stateObject)
        {
            IList<int> rows = ((KeyValuePair<IList<int>, List<string>>)stateObject).Key;
            List<string> oldRequirements = ((KeyValuePair<IList<int>, List<string>>)stateObject).Value;

            PropertyObject requirementsObject = ((Step)stepObject).Requirements.GetPropertyObject("Links",0);
            if(requirementsObject != null)
            {
                int rowCount = rows.Count;
                for (int i = 0; i < rowCount; ++i)
                {
                    requirementsObject.SetValStringByOffset(rows[i], 1, oldRequirements[i]);
                }
            }
        }

        #endregion
    }
}
