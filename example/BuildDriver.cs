// Example: stands for the build step that runs the build settings tool (placed by prefabs/Build.json).
using UnityEngine;

public class BuildDriver : MonoBehaviour
{
    void Start()
    {
        var tool = AndroidMainfestScript.getInstance();
        tool.init_pkg_value(tool.chinese_packageName, tool.chinese_umentKey);
        tool.init_pkg_value1(tool.chinese_productName, tool.companeName, tool.chinese_packageName);
    }
}
