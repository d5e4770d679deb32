/* Stands in for the vendor's model program DNN.exe that 025 (DynamicCharge) runs as
   DNN.exe -v CONFIG MLFILE FEATURES L1 L2: a dense network (see dnn-sample.xml) over the last line of MLFILE (the 17
   charging figures the plugin wrote), each standardized with FEATURES (feature,mean,std), through layer 1 (L1, a line per
   unit: a weight per input, then the bias; the activation CONFIG names: relu, sigmoid or tanh) and the linear layer 2 (L2).
   The exit code is the class with the largest output: 0 express charge, 1 primarily AC, 2 standard charge; 10 when an
   input cannot be read. -v prints the figures and outputs. */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX 64

static int parse(char *line, double *value)
{
    int count = 0;
    for (char *field = strtok(line, ",\r\n"); field && count < MAX; field = strtok(NULL, ",\r\n"))
        value[count++] = atof(field);
    return count;
}

/* reads a file of numeric lines (a first line that does not start with a number is a header) */
static int rows(const char *path, double value[][MAX], int *width, int max)
{
    char line[4096];
    int count = 0;
    FILE *file = fopen(path, "r");
    if (!file)
        return -1;
    while (count < max && fgets(line, sizeof line, file))
    {
        char *start = line;
        if (*start == '\n' || *start == '\r' || *start == 0)
            continue;
        if (strchr("0123456789-+.", *start) == NULL)
        {
            /* "name,values" (a feature file's line): skip the name; a line of names (a header): skip it */
            start = strchr(line, ',');
            if (!start || strchr("0123456789-+.", start[1]) == NULL)
                continue;
            start++;
        }
        width[count] = parse(start, value[count]);
        count++;
    }
    fclose(file);
    return count;
}

int main(int argc, char **argv)
{
    static double ml[MAX][MAX], features[MAX][MAX], l1[MAX][MAX], l2[MAX][MAX];
    int mlWidth[MAX], featureWidth[MAX], l1Width[MAX], l2Width[MAX];
    char config[4096] = "";
    int verbose = argc > 1 && strcmp(argv[1], "-v") == 0;
    char **arg = argv + 1 + verbose;
    if (argc - 1 - verbose < 5)
    {
        fprintf(stderr, "usage: DNN.exe [-v] CONFIG MLFILE FEATURES L1 L2\n");
        return 10;
    }

    FILE *file = fopen(arg[0], "r");
    if (!file)
        return 10;
    config[fread(config, 1, sizeof config - 1, file)] = 0;
    fclose(file);
    int mlRows = rows(arg[1], ml, mlWidth, MAX);
    int inputs = rows(arg[2], features, featureWidth, MAX);
    int hidden = rows(arg[3], l1, l1Width, MAX);
    int outputs = rows(arg[4], l2, l2Width, MAX);
    if (mlRows < 1 || inputs < 1 || hidden < 1 || outputs < 1)
        return 10;

    double *x = ml[mlRows - 1], z[MAX], h[MAX], y[MAX];
    if (mlWidth[mlRows - 1] < inputs)
        return 10;
    for (int i = 0; i < inputs; i++)
        z[i] = featureWidth[i] >= 2 && features[i][1] != 0 ? (x[i] - features[i][0]) / features[i][1] : 0;
    for (int j = 0; j < hidden; j++)
    {
        double sum = l1Width[j] > inputs ? l1[j][inputs] : 0;
        for (int i = 0; i < inputs && i < l1Width[j]; i++)
            sum += l1[j][i] * z[i];
        h[j] = strstr(config, "\"sigmoid\"") ? 1 / (1 + exp(-sum)) : strstr(config, "\"tanh\"") ? tanh(sum) : sum > 0 ? sum : 0;
    }
    int best = 0;
    for (int k = 0; k < outputs; k++)
    {
        y[k] = l2Width[k] > hidden ? l2[k][hidden] : 0;
        for (int j = 0; j < hidden && j < l2Width[k]; j++)
            y[k] += l2[k][j] * h[j];
        if (y[k] > y[best])
            best = k;
    }

    if (verbose)
    {
        for (int i = 0; i < inputs; i++)
            printf("%s%g", i ? "," : "input: ", x[i]);
        for (int k = 0; k < outputs; k++)
            printf("%s%g", k ? "," : "\noutput: ", y[k]);
        printf("\nclass: %d\n", best);
    }
    return best;
}
