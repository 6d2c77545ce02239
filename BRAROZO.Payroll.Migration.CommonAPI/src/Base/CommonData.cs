/*
 * Base for migrated data items. Each item has an Id, Code, Name and Description and a link to a
 * parent item, and its Get and Save hand the item to an IProductAPI.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Base
{
  [Serializable]
  public class CommonData : CommonObject, IDisposable
  {
    #region [Construction]

    public CommonData() : this(null) { }

    public CommonData(CommonData parent)
    {
      Parent = parent;
    }

    #endregion

    #region [Properties]

    public virtual string UniqueId
    {
      get
      {
        // Id counts only when it is positive. So Id 12 gives "12", while Id 0 with Code "PAY"
        // gives "PAY".
        return Id.Populated() ? Id.ToString() : Code;
      }
    }

    public int Id { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Kept out of JSON, so serialising a child does not follow the link back to its parent.
    /// </summary>
    [JsonIgnore]
    public CommonData Parent { get; set; }

    public bool HasParent
    {
      get
      {
        return (Parent != null);
      }
    }

    public bool Deleted { get; set; }

    public override bool Populated
    {
      get
      {
        return Id.Populated() || Name.Populated() || Code.Populated();
      }
    }

    #endregion

    #region [Methods]

    #region [Get/Save]

    public virtual bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
    {
      // With recursive set to true, the API is not called and the method returns true.
      // CommonDataList.Get passes true for its children.
      return recursive || productAPI.Get<CommonData>(this);
    }

    public virtual bool Save(IProductAPI productAPI, bool saveChildren = true)
    {
      return productAPI.Save<CommonData>(this);
    }

    #endregion

    #endregion

  }


}
