/*
 * Holds the child items of one parent item and keeps each child's Parent pointing at it. Create,
 * Add and Item all set that link. Get and Save run the list through an IProductAPI, and Get clears
 * the list first.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAROZO.Payroll.Migration.CommonAPI.Base
{
  [Serializable]
  public class CommonDataList<T, PT> : List<T>
    where T : CommonData, new()
    where PT : CommonData
  {
    public CommonDataList(PT parent)
    {
      Parent = parent;
    }

    public PT Parent { get; set; }

    public virtual T Create(int id = default(int), string code = null, bool add = true)
    {
      var item = new T()
      {
        Id = id,
        Code = code
      };

      if (add)
        Add(item, Parent);
      else
        item.Parent = Parent;

      return item;
    }

    public object VB6Create(int id = 0, string code = null, bool add = true)
    {
      return Create(id, code, true);
    }

    public virtual void Add(T item, CommonData parent)
    {
      // Skips an item the list already contains, going by List.Contains and T's equality.
      if (!Contains(item))
      {
        item.Parent = parent;
        base.Add(item);
      }
    }

    /// <summary>
    /// Hides List.Add, so a call made through a List&lt;T&gt; reference appends the item without
    /// setting its Parent.
    /// </summary>
    public new void Add(T item)
    {
      Add(item, Parent);
    }

    public void VB6Add(object item)
    {
      Add((T)item, Parent);
    }

    public virtual T Item(Func<T, bool> func, T defaultItem = null)
    {
      return this.FirstOrDefault(func) ?? defaultItem;
    }

    public virtual T Item(int id, bool create = false, bool add = true)
    {
      var result = Item(i => i.Id.Equals(id), null);

      // Creates a missing item only when create is true; otherwise a missing id gives null.
      return (create && result == null)
             ? Create(id, null, add)
             : result;
    }

    public object VB6Item(int id, bool create = false, bool add = true)
    {
      return Item(id, create, add);
    }

    public object VB6Index(int index)
    {
      return this[index];
    }

    public virtual bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
    {
      this.Clear();

      bool result = productAPI.Get(typeof(T), Parent);

      // TrueForAll stops at the first false, so later children are not fetched. An empty list
      // yields true.
      if (result && getChildren)
        return this.TrueForAll(x => x.Get(productAPI, true, true));
      else
        return result;
    }

    public virtual bool Save(IProductAPI productAPI, bool saveChildren = true)
    {
      // Stops saving at the first item that returns false. An empty list returns true.
      return this.TrueForAll(x => x.Save(productAPI, saveChildren));
    }
  }



}
