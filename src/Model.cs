/*
 * Singleton wrapping a SQLite ORM model over GrassCut.db. Both dataModel and Start create the
 * model on first need, so either may run first, and Start then reads every Reward row. Every
 * SqliteModel instance shares one MergeGenerator, held in a static field and created on first
 * request.
 */
using UnityEngine;
using jalriNor.Datas.Sqlites.Orm;
using jalriNor.Excel;
using jalriNor.Datas.Sqlites;

public class Model : SingletonObj<Model>
{

    private SqliteModel model;
    private static MergeGenerator sGenerator;

    public class SqliteModel : SqliteOrmModel
   {
       protected override string GetDbName()
       {
           return "GrassCut.db";
       }
   
       protected override Generator NewGenerator()
       {
           if (sGenerator == null)
           {
                sGenerator = new MergeGenerator();
          
           }
   
            return sGenerator;
       }
     }
    public SqliteModel dataModel
    {
        get
        {
            if (model == null)
            {
                model = new SqliteModel();
            }
            return model;
        }
    }

    void initModel()
    {
       
        model = new SqliteModel();
    }


    // Use this for initialization
    void Start()
    {
        if (model == null)
        {
            initModel();
        }
       
        var rewardinfos = model.SelectAll<Reward>();
        for (int i = 0; i < rewardinfos.Count; i++)
        {
        }

       
    }

}
