/*
 * SQLite table row for a person. Id is an auto-incremented primary key, and ToString prints every
 * column.
 */
using UnityEngine;
using System.Text; // StringBuilder
using SQLite4Unity3d;

public class Person{
  		
  [PrimaryKey, AutoIncrement]
  public int Id { get; set; }
  public string Name { get; set; }
  public string Surname { get; set; }
  public int Age { get; set; }

  public override string ToString () {
    return string.Format ("[Person: Id={0}, Name={1},  Surname={2}, Age={3}]", Id, Name, Surname, Age);
  }


}
