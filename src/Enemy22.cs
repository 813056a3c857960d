using UnityEngine;

// 与Enemy21几乎没有区别
public class Enemy22 : Enemy21 {

}
