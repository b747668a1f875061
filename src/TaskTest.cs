using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class TaskTest : MonoBehaviour
{

    private CancellationTokenSource source = new CancellationTokenSource();


    // Start is called before the first frame update
    void Start()
    {
        ToDo1();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            source.Cancel();
        }
    }

    private void ToDo1()
    {
        // Wait blocks Start's frame until the task ends; the token only stops a start that has not
        // happened yet.
        Task.Factory.StartNew(() =>
        {
            Debug.Log("task invoke");
        },source.Token).Wait();
    }

    private void ToDo()
    {
        Debug.Log("Start");
        // The callback runs after 5 seconds.
        TaskUtil.WaitSecondToDo(5, () =>
        {
            Debug.Log("end");
        });
    }
}
