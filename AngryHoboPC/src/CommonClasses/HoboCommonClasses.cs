using System;

namespace AngryHoboPC.CommonClasses
{
    //Class to hold any classes specific to Exceptions
    class CommonExceptions
    {
        //Constructor
        public CommonExceptions()
        {

        }
    }

    //Class to throw exception if inventory is full
    class InventoryFullException : Exception
    {
        /// <summary>
        /// Thrown when an item is added to an inventory that has no space left.
        /// </summary>
        public InventoryFullException()
            : base()
        {
       
        }
    }

    //Class to throw exception if user attempts to use an item which they don't
    //posses or didn't select
    class InventoryItemDoesNotExistException : Exception
    {
        /// <summary>
        /// Thrown when an item that is not owned or not selected is used.
        /// </summary>
        public InventoryItemDoesNotExistException()
            : base()
        {

        }
    }
}
